/*
 * Appends DenoxLog entries to MongoDB and defines a time-to-live index so the server purges old
 * entries.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;
using System;

namespace _torveRen.Data.Proxies.Device
{
    public class DenoxLogProxy : MongoBaseNew<DenoxLog>, IDenoxLog
    {
        public DenoxLogProxy() : base(false, true, true, true)
        {
        }

        public void Add(DenoxLog log)
        {
            base.MongoInsert(log);
        }

        /// <summary>
        /// TTL index on DateTime: the server deletes each log about 30 days after that value, and
        /// the index is built in the background so the collection stays usable in the meantime.
        /// </summary>
        public void CreateIndexes()
        {
            MongoIndex(mongoIndexKeys.Ascending(x => x.DateTime), new CreateIndexOptions
            {
                Background = true,
                ExpireAfter = TimeSpan.FromDays(30)
            }
            );
        }
    }
}
