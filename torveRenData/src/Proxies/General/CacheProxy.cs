/*
 * Keeps one Mongo document per item, cache type and server, and counts the clean requests still
 * pending for it. CleanRequest upserts that document and raises its Requests counter. GetAll lists
 * a server's documents that have at least one request, most requested first. CleanResponse sets
 * the counter back to zero and stamps CleanTime. CleanAllResponse empties the collection.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{

    public class CacheProxy : MongoBase<Cache, MongoSecondary>, ICache
    {

        public void CleanRequest(string itemId, EnumCacheType type, EnumCacheServer server)
        {
            // The key fields are set as well as incremented, so the first request for a key
            // creates a document with Requests at 1 and later calls raise it; three calls give 3.
            // itemId must parse as an ObjectId.
            var updateBuilder = Update.Combine(
                Update.Set(PropertyName(x => x.ItemId), new MongoDB.Bson.ObjectId(itemId)),
                Update.Set(PropertyName(x => x.Type), type),
                Update.Set(PropertyName(x => x.Server), server),
                Update.Inc(PropertyName(x => x.Requests), 1));

            MongoUpdate(Query.And(
                Query.EQ(PropertyName(x => x.ItemId), new MongoDB.Bson.ObjectId(itemId)),
                Query.EQ(PropertyName(x => x.Type), type),
                Query.EQ(PropertyName(x => x.Server), server)),
                updateBuilder, MongoDB.Driver.UpdateFlags.Upsert, MongoDB.Driver.WriteConcern.Acknowledged);
        }

        public void CleanResponse(string itemId, EnumCacheType type, EnumCacheServer server)
        {
            // This is also an upsert, so a key that was never requested gets a document with
            // Requests 0, which GetAll then skips.
            var updateBuilder = Update.Combine(
                Update.Set(PropertyName(x => x.Requests), 0),
                Update.Set(PropertyName(x => x.CleanTime), DateTimeUtil.UtcNow));

            MongoUpdate(Query.And(
                Query.EQ(PropertyName(x => x.ItemId), new MongoDB.Bson.ObjectId(itemId)),
                Query.EQ(PropertyName(x => x.Type), type),
                Query.EQ(PropertyName(x => x.Server), server)),
                updateBuilder, MongoDB.Driver.UpdateFlags.Upsert, MongoDB.Driver.WriteConcern.Acknowledged);
        }

        public void CleanAllResponse()
        {
            // Query.Empty matches every document, so the cache entries of all servers are removed.
            MongoDelete(Query.Empty);
        }

        public List<Cache> GetAll(EnumCacheServer server)
        {
            return MongoSelect(Query.And(
                Query.EQ(PropertyName(x => x.Server), server),
                Query.GTE(PropertyName(x => x.Requests), MongoDB.Bson.BsonValue.Create(1))),
                SortBy.Descending(PropertyName(x => x.Requests)))
                .ToList();
        }

        #region Create Index

        internal void CreateIndexes() { }

        #endregion

    }
}
