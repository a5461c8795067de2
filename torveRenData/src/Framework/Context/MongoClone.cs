/*
 * Mirrors a production database into a sibling database whose name adds a "_Dev" suffix on the
 * same client, both taken from the session client of MongoConnectionNew.Instance with
 * secondary-preferred reads and unacknowledged writes. MongoWatch opens a database-wide change
 * stream on the production side, while the insert, delete and update methods write only to the
 * copy. MongoUpdate takes a change-stream update description, so events read from the watch cursor
 * can be replayed onto the copy. MongoCopyIndexes brings the copy's secondary indexes in line with
 * production by key.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using MongoDB.Driver.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Framework.Context
{
    public class MongoClone : IDisposable
    {
        private readonly IMongoDatabase databaseProd;
        private readonly IMongoDatabase databaseDev;

        /// <summary>
        /// Shared builders for the _id filters and $set updates below; protected so derived classes
        /// can build their own.
        /// </summary>
        protected FilterDefinitionBuilder<BsonDocument> mongoFilter;
        protected UpdateDefinitionBuilder<BsonDocument> mongoUpdate;

        /// <summary>
        /// Protected, so only derived classes create it; creating one forces the lazy
        /// MongoConnectionNew.Instance, so that class's Environment must already be set.
        /// </summary>
        protected MongoClone()
        {
            databaseProd = MongoConnectionNew.Instance.sessionHandle.Client.GetDatabase(MongoConnectionNew.Instance.mongoManager.Database);
            databaseProd = databaseProd.WithReadPreference(ReadPreference.SecondaryPreferred);
            // Unacknowledged writes return without waiting for the server, so write errors such as
            // a duplicate _id are not reported to callers of the methods below.
            databaseProd = databaseProd.WithWriteConcern(WriteConcern.Unacknowledged);

            // The copy is the configured database name plus "_Dev": a configured "orders" gives
            // "orders_Dev".
            databaseDev = MongoConnectionNew.Instance.sessionHandle.Client.GetDatabase(MongoConnectionNew.Instance.mongoManager.Database + "_Dev");
            databaseDev = databaseDev.WithReadPreference(ReadPreference.SecondaryPreferred);
            databaseDev = databaseDev.WithWriteConcern(WriteConcern.Unacknowledged);

            mongoFilter = Builders<BsonDocument>.Filter;
            mongoUpdate = Builders<BsonDocument>.Update;
        }

        #region watch

        internal IAsyncCursor<ChangeStreamDocument<BsonDocument>> MongoWatch(ChangeStreamOptions options = null)
        {
            if (options == null)
            {
                options = new ChangeStreamOptions();
            }
            // Set even on a caller-supplied options object, which is changed in place; update
            // events then carry the whole current document looked up after the change, not just
            // the changed fields.
            options.FullDocument = ChangeStreamFullDocumentOption.UpdateLookup;
            return databaseProd.Watch(options);
        }

        #endregion

        #region insert

        internal void MongoInsert(string collectionName, BsonDocument document, InsertOneOptions options = null)
        {
            databaseDev.GetCollection<BsonDocument>(collectionName).InsertOne(document, options);
        }

        #endregion

        #region delete

        internal void MongoDelete(string collectionName, ObjectId id)
        {
            databaseDev.GetCollection<BsonDocument>(collectionName).DeleteOne(mongoFilter.Eq("_id", id));
        }

        #endregion

        #region update

        internal void MongoUpdate(string collectionName, ObjectId id, ChangeStreamUpdateDescription update)
        {
            List<UpdateDefinition<BsonDocument>> toUpdate = new List<UpdateDefinition<BsonDocument>>();

            foreach (BsonElement element in update.UpdatedFields)
            {
                toUpdate.Add(mongoUpdate.Set(element.Name, element.Value));
            }

            // Returns before building an update from an empty list, so an event that changed no
            // fields sends nothing.
            if (toUpdate.Count == 0)
            {
                return;
            }

            // Upsert: if the copy lacks the document, it is created holding only _id and the set
            // fields, so setting status on a missing id yields { _id, status }.
            databaseDev.GetCollection<BsonDocument>(collectionName).UpdateOne(mongoFilter.Eq("_id", id), mongoUpdate.Combine(toUpdate), new UpdateOptions { IsUpsert = true });
        }

        #endregion

        /// <summary>
        /// Creates in the copy each production index whose key document is not yet there, skipping
        /// system collections and reusing the production index name with a background build; only
        /// keys and name are carried over.
        /// </summary>
        internal void MongoCopyIndexes()
        {
            IAsyncCursor<BsonDocument> collections = databaseProd.ListCollections();

            foreach (BsonDocument collection in collections.ToList())
            {
                string collectionName = collection["name"].AsString;

                if (collectionName.StartsWith("system."))
                {
                    continue;
                }

                IMongoCollection<BsonDocument> prodCollection = databaseProd.GetCollection<BsonDocument>(collectionName);
                IMongoCollection<BsonDocument> devCollection = databaseDev.GetCollection<BsonDocument>(collectionName);

                List<BsonDocument> prodIndexes = prodCollection.Indexes.List().ToList();
                List<BsonDocument> devIndexes = devCollection.Indexes.List().ToList();

                foreach (BsonDocument prodIndex in prodIndexes)
                {
                    var indexKeys = prodIndex["key"].AsBsonDocument;
                    string indexName = prodIndex["name"].AsString;

                    // The default _id index already exists on every collection.
                    if (indexName == "_id_")
                    {
                        continue;
                    }

                    var exists = false;
                    foreach (BsonDocument devIndex in devIndexes)
                    {
                        // BsonDocument equality compares fields in order, so keys { a: 1, b: -1 }
                        // do not match { b: -1, a: 1 }; a match under any other index name still
                        // counts as existing.
                        if (devIndex["key"].AsBsonDocument == indexKeys)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        var indexModel = new CreateIndexModel<BsonDocument>(indexKeys, new CreateIndexOptions { Background = true, Name = indexName });
                        devCollection.Indexes.CreateOne(indexModel);
                    }
                }
            }
        }

        #region dispose

        public void Dispose()
        {
        }

        #endregion
    }
}
