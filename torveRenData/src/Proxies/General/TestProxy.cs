/*
 * Wraps a Mongo-backed store of Test records, each holding an ObjectId, a client number and an
 * index, and lets callers watch the collection's change stream.
 */
using _torveRen.Common;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using Newtonsoft.Json;

namespace _torveRen.Data.Proxies.General
{
    public class TestProxy : MongoBaseNew<Test>, ITest
    {
        public TestProxy():base(true, false, true, true, false) { }

        /// <summary>
        /// Returns a cursor of change stream events for Test documents; options defaults to null
        /// and is passed on to MongoWatch unchanged.
        /// </summary>
        public IAsyncCursor<ChangeStreamDocument<Test>> Watch(int client, ChangeStreamOptions options = null)
        {
            return MongoWatch(mongoChangeFilterFilter.Empty, options);
        }
    }

    public class Test
    {
        public ObjectId Id { get; set; }
        public int Client { get; set; }
        public int Index { get; set; }

    }
}
