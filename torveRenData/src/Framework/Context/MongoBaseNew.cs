using System.Text.RegularExpressions;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;

namespace _torveRen.Data.Framework.Context
{
    /// <summary>
    /// Base of the proxies on the current driver API, for one model type whose collection is named
    /// after it. Writes go to the main collection and are mirrored into the expiring copies
    /// ("Temp", 35 days; "Temp48hr", two days) whose switches are on; reads go to the smallest
    /// copy whose window holds every date in the filter. The database comes from the shared
    /// MongoConnectionNew client.
    /// </summary>
    public class MongoBaseNew<T> : IDisposable
    {
        private const int daysForTempCollection = 35;
        private const int daysForTempCollection48Hr = 2;

        private readonly bool acknowledgment;
        private readonly bool doThrowDuplicateKeyException;
        private readonly bool doThrowBulkWriteException;
        private readonly bool readFromSecondary;
        private IMongoDatabase database;
        /// <summary>
        /// The database the proxy works on, for writes that span a collection directly (bulk writes, helpers).
        /// </summary>
        protected IMongoDatabase bmg => database;
        private bool disposed;

        protected FilterDefinitionBuilder<T> mongoFilter = Builders<T>.Filter;
        protected UpdateDefinitionBuilder<T> mongoUpdate = Builders<T>.Update;
        protected SortDefinitionBuilder<T> mongoSort = Builders<T>.Sort;
        protected ProjectionDefinitionBuilder<T> mongoProjection = Builders<T>.Projection;
        protected IndexKeysDefinitionBuilder<T> mongoIndexKeys = Builders<T>.IndexKeys;
        protected FilterDefinitionBuilder<ChangeStreamDocument<T>> mongoChangeFilterFilter = Builders<ChangeStreamDocument<T>>.Filter;
        protected GridFSBucket mongoBucket;
        protected IMongoCollection<T> mongoCollection;

        protected bool doUseTempCollection;
        protected bool doUseTempCollection48Hr;
        protected bool doUseOnlineArchive;
        /// <summary>
        /// A read reaching back before these times is served by the main collection, which alone
        /// holds what came before the copy began.
        /// </summary>
        protected DateTime tempCollectionStarTimeUtc = DateTime.MinValue;
        protected DateTime tempCollectionStarTimeUtc48Hr = DateTime.MinValue;

        protected MongoBaseNew(bool acknowledgment = true, bool doThrowDuplicateKeyException = true,
            bool doThrowBulkWriteException = true, bool readFromSecondary = true, bool doUseOnlineArchive = false)
        {
            this.acknowledgment = acknowledgment;
            this.doThrowDuplicateKeyException = doThrowDuplicateKeyException;
            this.doThrowBulkWriteException = doThrowBulkWriteException;
            this.readFromSecondary = readFromSecondary;
            this.doUseOnlineArchive = doUseOnlineArchive;

            UseDatabase(doUseOnlineArchive ? MongoConnectionNew.InstanceWithArchive : MongoConnectionNew.Instance);
        }

        private string CollectionName => typeof(T).Name;
        private IMongoCollection<T> CollectionTemp => database.GetCollection<T>(CollectionName + "Temp");
        private IMongoCollection<T> CollectionTemp48Hr => database.GetCollection<T>(CollectionName + "Temp48hr");

        private void UseDatabase(MongoConnectionNew connection)
        {
            database = connection.sessionHandle.Client.GetDatabase(connection.mongoManager.Database);
            database = database.WithReadPreference(readFromSecondary ? ReadPreference.Nearest.With(TimeSpan.FromSeconds(90)) : ReadPreference.PrimaryPreferred);
            database = database.WithReadConcern(ReadConcern.Majority);
            // Unacknowledged writes report no server error back, so nothing below can catch one.
            database = database.WithWriteConcern(acknowledgment ? WriteConcern.WMajority : WriteConcern.Unacknowledged);

            mongoCollection = database.GetCollection<T>(CollectionName);
            mongoBucket = new GridFSBucket(database);
        }

        /// <summary>
        /// Switches this proxy to the Jimi database (its own connection and configured database).
        /// </summary>
        internal void UseJimiDatabase()
        {
            UseDatabase(MongoConnectionNew.InstanceJimi);
        }

        /// <summary>
        /// Overridden by proxies that create their collection's indexes.
        /// </summary>
        internal virtual void CreateIndexes()
        {
        }

        #region Writes

        internal void MongoInsert<TDocument>(TDocument item, InsertOneOptions options = null) where TDocument : T
        {
            try
            {
                mongoCollection.InsertOne(item, options);
                if (doUseTempCollection)
                    CollectionTemp.InsertOne(item, options);
                if (doUseTempCollection48Hr)
                    CollectionTemp48Hr.InsertOne(item, options);
            }
            catch (MongoWriteException ex) when (ex.WriteError?.Category == ServerErrorCategory.DuplicateKey)
            {
                if (doThrowDuplicateKeyException)
                    throw;
            }
        }

        internal void MongoInsert<TDocument>(List<TDocument> items, InsertManyOptions options = null) where TDocument : T
        {
            if (items == null || items.Count == 0)
                return;

            var documents = items.Cast<T>().ToList();
            try
            {
                mongoCollection.InsertMany(documents, options);
                if (doUseTempCollection)
                    CollectionTemp.InsertMany(documents, options);
                if (doUseTempCollection48Hr)
                    CollectionTemp48Hr.InsertMany(documents, options);
            }
            catch (MongoBulkWriteException)
            {
                if (doThrowBulkWriteException)
                    throw;
            }
        }

        /// <summary>
        /// False when the filter matched nothing in the main collection (the copies are then left
        /// alone) and the write was acknowledged; an upsert counts as a match.
        /// </summary>
        internal bool MongoUpdate(FilterDefinition<T> filter, UpdateDefinition<T> update, UpdateOptions options = null)
        {
            var result = mongoCollection.UpdateMany(filter, update, options);
            if (result.IsAcknowledged && result.MatchedCount == 0 && result.UpsertedId == null)
                return false;

            if (doUseTempCollection)
                CollectionTemp.UpdateMany(filter, update, options);
            if (doUseTempCollection48Hr)
                CollectionTemp48Hr.UpdateMany(filter, update, options);
            return true;
        }

        internal bool MongoUpdate(FilterDefinition<T> filter, UpdateDefinition<T> update, IClientSessionHandle session, UpdateOptions options = null)
        {
            if (session == null)
                return MongoUpdate(filter, update, options);

            var result = mongoCollection.UpdateMany(session, filter, update, options);
            if (result.IsAcknowledged && result.MatchedCount == 0 && result.UpsertedId == null)
                return false;

            if (doUseTempCollection)
                CollectionTemp.UpdateMany(session, filter, update, options);
            if (doUseTempCollection48Hr)
                CollectionTemp48Hr.UpdateMany(session, filter, update, options);
            return true;
        }

        internal void MongoUpdateOne(FilterDefinition<T> filter, UpdateDefinition<T> update, UpdateOptions options = null)
        {
            mongoCollection.UpdateOne(filter, update, options);
            if (doUseTempCollection)
                CollectionTemp.UpdateOne(filter, update, options);
            if (doUseTempCollection48Hr)
                CollectionTemp48Hr.UpdateOne(filter, update, options);
        }

        internal bool MongoReplace(FilterDefinition<T> filter, T document, ReplaceOptions options = null)
        {
            var result = mongoCollection.ReplaceOne(filter, document, options);
            if (doUseTempCollection)
                CollectionTemp.ReplaceOne(filter, document, options);
            if (doUseTempCollection48Hr)
                CollectionTemp48Hr.ReplaceOne(filter, document, options);
            return !result.IsAcknowledged || result.MatchedCount > 0 || result.UpsertedId != null;
        }

        internal void MongoDelete(FilterDefinition<T> filter)
        {
            mongoCollection.DeleteMany(filter);
            if (doUseTempCollection)
                CollectionTemp.DeleteMany(filter);
            if (doUseTempCollection48Hr)
                CollectionTemp48Hr.DeleteMany(filter);
        }

        /// <summary>
        /// Creates the index on the main collection (unless only the copies are asked for) and on
        /// each copy in use; a unique index on a copy expires with the copy's window.
        /// </summary>
        internal void MongoIndex(IndexKeysDefinition<T> keys, CreateIndexOptions options = null, bool doCreateForTempCollectionOnly = false)
        {
            options ??= new CreateIndexOptions();
            options.Background = true;
            if (!doCreateForTempCollectionOnly)
                mongoCollection.Indexes.CreateOne(new CreateIndexModel<T>(keys, options));

            if (doUseTempCollection)
            {
                if (options.Unique == true)
                    options.ExpireAfter = TimeSpan.FromDays(daysForTempCollection);
                CollectionTemp.Indexes.CreateOne(new CreateIndexModel<T>(keys, options));
            }
            if (doUseTempCollection48Hr)
            {
                if (options.Unique == true)
                    options.ExpireAfter = TimeSpan.FromDays(daysForTempCollection48Hr);
                CollectionTemp48Hr.Indexes.CreateOne(new CreateIndexModel<T>(keys, options));
            }
        }

        #endregion

        #region Reads

        internal List<T> MongoList(FilterDefinition<T> filter, SortDefinition<T> sort = null, int skip = 0, int limit = 0, bool doUseTempOnly = false)
        {
            var find = ReadCollection(filter, doUseTempOnly).Find(filter).Sort(sort).Skip(skip);
            if (limit > 0)
                find = find.Limit(limit);
            return find.ToList();
        }

        internal List<T> MongoList(FilterDefinition<T> filter, ProjectionDefinition<T> projection)
        {
            var find = ReadCollection(filter).Find(filter);
            return projection == null ? find.ToList() : find.Project<T>(projection).ToList();
        }

        internal List<T> MongoList(FilterDefinition<T> filter, Paging paging, SortDefinition<T> sort = null, ProjectionDefinition<T> projection = null)
        {
            var find = ReadCollection(filter).Find(filter).Sort(sort);
            if (paging != null)
                find = find.Skip((paging.PageIndex - 1) * paging.PageSize).Limit(paging.PageSize);
            return projection == null ? find.ToList() : find.Project<T>(projection).ToList();
        }

        internal Task<List<T>> MongoListAsync(FilterDefinition<T> filter, ProjectionDefinition<T> projection = null)
        {
            var find = ReadCollection(filter).Find(filter);
            return projection == null ? find.ToListAsync() : find.Project<T>(projection).ToListAsync();
        }

        /// <summary>
        /// Reads the view (or collection) named after TView.
        /// </summary>
        internal List<TView> MongoListView<TView>(FilterDefinition<TView> filter, SortDefinition<TView> sort = null)
        {
            return database.GetCollection<TView>(typeof(TView).Name).Find(filter).Sort(sort).ToList();
        }

        internal T MongoFirstOrDefault(FilterDefinition<T> filter, SortDefinition<T> sort = null, bool doUseTemp = false, bool allowDiskUse = false)
        {
            var options = allowDiskUse ? new FindOptions { AllowDiskUse = true } : null;
            return ReadCollection(filter, doUseTemp).Find(filter, options).Sort(sort).FirstOrDefault();
        }

        internal T MongoFirstOrDefault(FilterDefinition<T> filter, ProjectionDefinition<T> projection, SortDefinition<T> sort = null)
        {
            var find = ReadCollection(filter).Find(filter).Sort(sort);
            return projection == null ? find.FirstOrDefault() : find.Project<T>(projection).FirstOrDefault();
        }

        internal T MongoFirstOrDefault(FilterDefinition<T> filter, FindOptions options)
        {
            return ReadCollection(filter).Find(filter, options).FirstOrDefault();
        }

        /// <summary>
        /// The one document the filter names, or default; with useTempCollections false the main
        /// collection is read whatever the filter's dates.
        /// </summary>
        internal T MongoSingle(FilterDefinition<T> filter, bool useTempCollections = true)
        {
            var collection = useTempCollections ? ReadCollection(filter) : mongoCollection;
            return collection.Find(filter).Limit(1).SingleOrDefault();
        }

        /// <summary>
        /// With allDocuments the main collection, which holds every document, is counted; else the
        /// copy that the filter's dates fit.
        /// </summary>
        internal long MongoCount(FilterDefinition<T> filter, bool allDocuments = true)
        {
            var collection = allDocuments ? mongoCollection : ReadCollection(filter);
            return collection.CountDocuments(filter);
        }

        internal IAggregateFluent<T> MongoAggregate(FilterDefinition<T> filter)
        {
            return ReadCollection(filter).Aggregate(new AggregateOptions { AllowDiskUse = true }).Match(filter);
        }

        internal IAsyncCursor<TResult> MongoAggregate<TResult>(PipelineDefinition<T, TResult> pipeline)
        {
            return mongoCollection.Aggregate(pipeline, new AggregateOptions { AllowDiskUse = true });
        }

        #endregion

        #region Change streams

        /// <summary>
        /// Update events always carry the whole current document (the caller's options are
        /// changed to ask for it).
        /// </summary>
        internal IAsyncCursor<ChangeStreamDocument<T>> MongoWatch(FilterDefinition<ChangeStreamDocument<T>> filter, ChangeStreamOptions options = null)
        {
            options ??= new ChangeStreamOptions();
            options.FullDocument = ChangeStreamFullDocumentOption.UpdateLookup;
            var pipeline = new EmptyPipelineDefinition<ChangeStreamDocument<T>>().Match(filter);
            return mongoCollection.Watch(pipeline, options);
        }

        internal Task<IChangeStreamCursor<ChangeStreamDocument<T>>> MongoWatchAsync(FilterDefinition<ChangeStreamDocument<T>> filter, ChangeStreamOptions options = null)
        {
            options ??= new ChangeStreamOptions();
            options.FullDocument = ChangeStreamFullDocumentOption.UpdateLookup;
            var pipeline = new EmptyPipelineDefinition<ChangeStreamDocument<T>>().Match(filter);
            return mongoCollection.WatchAsync(pipeline, options);
        }

        /// <summary>
        /// Records every change in the database into the "GenericLog" collection (the changed
        /// document's key, its collection and the fields an update set or removed), in the
        /// background until the watcher is disposed.
        /// </summary>
        internal void WatchGenericCollection()
        {
            const string logName = "GenericLog";
            var log = database.GetCollection<BsonDocument>(logName);
            var pipeline = new EmptyPipelineDefinition<ChangeStreamDocument<BsonDocument>>()
                .Match(Builders<ChangeStreamDocument<BsonDocument>>.Filter.Ne("ns.coll", logName));
            var cursor = database.Watch(pipeline);

            Task.Run(() =>
            {
                try
                {
                    while (!disposed && cursor.MoveNext())
                    {
                        foreach (var change in cursor.Current)
                        {
                            var entry = new BsonDocument
                            {
                                { "operationType", change.OperationType.ToString() },
                                { "collection", change.CollectionNamespace?.CollectionName ?? BsonNull.Value.ToString() },
                                { "documentKey", change.DocumentKey ?? new BsonDocument() },
                                { "creationTime", DateTimeUtil.UtcNow },
                            };
                            if (change.UpdateDescription != null)
                            {
                                entry.Add("updateDescription", new BsonDocument
                                {
                                    { "UpdatedFields", change.UpdateDescription.UpdatedFields ?? new BsonDocument() },
                                    { "RemovedFields", new BsonArray(change.UpdateDescription.RemovedFields ?? []) },
                                });
                            }
                            log.InsertOne(entry);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                }
                finally
                {
                    cursor.Dispose();
                }
            });
        }

        #endregion

        #region Read routing

        private IMongoCollection<T> ReadCollection(FilterDefinition<T> filter, bool doUseTempOnly = false)
        {
            if (doUseTempOnly && doUseTempCollection)
                return CollectionTemp;
            if (doUseTempCollection48Hr && FitsWindow(filter, daysForTempCollection48Hr, tempCollectionStarTimeUtc48Hr))
                return CollectionTemp48Hr;
            if (doUseTempCollection && FitsWindow(filter, daysForTempCollection, tempCollectionStarTimeUtc))
                return CollectionTemp;
            return mongoCollection;
        }

        private static bool FitsWindow(FilterDefinition<T> filter, int days, DateTime startTime)
        {
            try
            {
                var serializer = BsonSerializer.SerializerRegistry.GetSerializer<T>();
                var json = filter.Render(new RenderArgs<T>(serializer, BsonSerializer.SerializerRegistry)).ToJson(new JsonWriterSettings { OutputMode = JsonOutputMode.Shell });
                return CheckIfUseTempCollection(json, days, startTime);
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return false;
            }
        }

        /// <summary>
        /// True only when the filter holds at least one date and every date lies inside the last
        /// `days` days and not before startTime.
        /// </summary>
        internal static bool CheckIfUseTempCollection(string json, int days, DateTime startTime)
        {
            var matches = Regex.Matches(json, "ISODate\\(\"(.*?)\"\\)");
            if (matches.Count == 0)
                return false;

            var oldest = DateTimeUtil.UtcNow.AddDays(-days);
            return matches.All(match =>
            {
                var date = DateTime.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
                return date >= oldest && date >= startTime;
            });
        }

        #endregion

        public void Dispose()
        {
            disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
