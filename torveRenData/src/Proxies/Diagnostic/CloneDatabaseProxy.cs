/*
 * Exposes the inherited MongoClone operations as public methods, each passing its arguments
 * straight through unchanged. Watch returns a change-stream cursor. The write methods take a
 * collection name, an ObjectId and a ChangeStreamUpdateDescription, which are the same pieces a
 * ChangeStreamDocument carries.
 */
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Diagnostic
{
    public class CloneDatabaseProxy : MongoClone
    {
        public IAsyncCursor<ChangeStreamDocument<BsonDocument>> Watch(ChangeStreamOptions options = null)
        {
            return MongoWatch(options);
        }

        public void Insert(string collectionName, BsonDocument document)
        {
            MongoInsert(collectionName, document);
        }

        public void Delete(string collectionName, ObjectId id)
        {
            MongoDelete(collectionName, id);
        }

        public void Update(string collectionName, ObjectId id, ChangeStreamUpdateDescription update)
        {
            MongoUpdate(collectionName, id, update);
        }

        public void CopyIndexes()
        {
            MongoCopyIndexes();
        }
    }
}
