/*
 * Creating an instance immediately starts the base class's generic collection watch, passing five
 * fixed flags to the base constructor.
 */
using System;

namespace _torveRen.Data.Framework.Context
{
    public class MongoGenericWatcher : MongoBaseNew<object>, IDisposable
    {
        public MongoGenericWatcher() : base(true, true, true, true, false)
        {
            WatchGenericCollection();
        }
    }
}
