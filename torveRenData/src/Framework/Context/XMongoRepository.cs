/*
 * Wraps one MongoDB collection per model type T, with optional copies in a 35-day and a 2-day
 * temporary collection. A static constructor builds one shared TLS connection URL from the
 * resolved settings and sets process-wide driver defaults; each instance opens its own client on
 * that URL, or on a copy of it when it needs a different write concern or read preference. Writes
 * go to the main collection first and are then repeated on each copy whose protected flag is on.
 * Reads render the filter to shell JSON and use the 2-day copy, then the 35-day copy, when the
 * filter has at least one date and every date falls inside that copy's window; otherwise they use
 * the main collection. Most methods log failures and return null, false, zero or default(T)
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _torveRen.Common.Configuration;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.IO;

namespace _torveRen.Data.Framework.Context
{
    /// <summary>
    /// Each instance gets its own MongoClient, its own database handle and lazily created
    /// collection handles for T. The temporary-copy behaviour is driven by the protected flags,
    /// which derived types can set.
    /// </summary>
    public class XMongoRepository<T> : IDisposable
    {
        /// <summary>
        /// Window in days for the temporary collection. It is used both for read routing in
        /// DoUseTempCollection and as the expiry applied to unique indexes in CreateIndex.
        /// </summary>
        private const int daysForTempCollection = 35;
        /// <summary>
        /// Window in days for the 48-hour copy. It is used for read routing and as the expiry on
        /// its unique indexes.
        /// </summary>
        private const int daysForTempCollection48Hr = 2;
        /// <summary>
        /// Built once in the static constructor and never modified afterwards. Instances and
        /// GetMongoUrl copy it before they change any setting, so every client starts from the same
        /// base URL.
        /// </summary>
        private static readonly MongoUrlBuilder _defaultUrlBuilder;
        static XMongoRepository()
        {
            // The X3 data lives in the default database of the environment the connections use.
            var x3 = MongoConfigurationResolver.Get(MongoConnectionNew.Environment, MongoDatabaseEnum.Default);
            // The scheme is resolved first because the server string passed to the builder depends
            // on it.
            var scheme = MongoConfigurationResolver.Scheme(x3);

            // MongoDefaults are process-wide, so these idle and server-selection timeouts apply to
            // every MongoClient created afterwards, not only to this repository's clients.
            MongoDefaults.MaxConnectionIdleTime = TimeSpan.FromSeconds(30);
            MongoDefaults.ServerSelectionTimeout = TimeSpan.FromSeconds(10);
            // TryRegisterSerializer only registers when no Guid serializer exists yet. If another
            // one was registered earlier, that one stays in effect and this call has no effect.
            MongoDB.Bson.Serialization.BsonSerializer.TryRegisterSerializer(new MongoDB.Bson.Serialization.Serializers.GuidSerializer(GuidRepresentation.CSharpLegacy));
            // The configured scheme (SRV by default) with TLS. The host, database and credentials
            // all come from the X3 settings.
            _defaultUrlBuilder = new MongoUrlBuilder
            {
                Scheme = scheme,
                Server = MongoConfigurationResolver.Server(scheme, x3.Dns),
                ReplicaSetName = x3.Replicaset,
                DatabaseName = x3.Database,
                Username = x3.User,
                Password = x3.Password,
                UseTls = true
            };
        }

        /// <summary>
        /// When false, the driver returns unacknowledged write results. Update checks this flag
        /// before it reads any result counts.
        /// </summary>
        private readonly bool _acknowledgment;
        private readonly Lazy<FilterDefinitionBuilder<ChangeStreamDocument<T>>> _lazyChangeStreamDocumentFilter;
        private readonly Lazy<GridFSBucket> _lazyFileSystemBucket;
        private readonly Lazy<FilterDefinitionBuilder<T>> _lazyFilterBuilder;
        /// <summary>
        /// Lazy, so no collection handle is created until a method first reads Collection.
        /// </summary>
        private readonly Lazy<IMongoCollection<T>> _lazyGetCollection;
        private readonly Lazy<IMongoCollection<T>> _lazyGetCollectionTemp;
        /// <summary>
        /// Read-only instance state. Its copy receives writes only while doUseTempCollection48Hr is
        /// true.
        /// </summary>
        private readonly Lazy<IMongoCollection<T>> _lazyGetCollectionTemp48Hr;
        private readonly Lazy<IBsonSerializer<T>> _lazyGetSerializer;
        private readonly Lazy<IndexKeysDefinitionBuilder<T>> _lazyIndexKeysBuilder;
        private readonly Lazy<ProjectionDefinitionBuilder<T>> _lazyProjectionBuilder;
        private readonly Lazy<SortDefinitionBuilder<T>> _lazySortBuilder;
        private readonly Lazy<UpdateDefinitionBuilder<T>> _lazyUpdateBuilder;

        /// <summary>
        /// Set by the first Dispose call so that later calls, including one from the finalizer,
        /// return early.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Lower bound for dates that may be served from the temporary collection.
        /// CheckIfUseTempCollection rejects any filter date earlier than this. The field keeps
        /// DateTime.MinValue unless it is assigned in a constructor of this class.
        /// </summary>
        protected readonly DateTime tempCollectionStarTimeUtc = DateTime.MinValue;
        protected readonly DateTime tempCollectionStarTimeUtc48Hr = DateTime.MinValue;
        /// <summary>
        /// Both flags start false. While they are false, every write touches only the main
        /// collection and every read goes to it.
        /// </summary>
        protected bool doUseTempCollection;
        protected bool doUseTempCollection48Hr;

        /// <summary>
        /// acknowledgment=false makes writes unacknowledged. readFromSecondary=false switches reads
        /// to PrimaryPreferred. With both left at true, the shared default URL is used unchanged.
        /// </summary>
        public XMongoRepository(bool acknowledgment = true, bool readFromSecondary = true)
        {
            var modelType = typeof(T);

            // The lambdas capture this and run only on first access. Database is assigned further
            // down in this constructor, so it is already set by the time any collection is
            // requested.
            _lazyGetCollection = new Lazy<IMongoCollection<T>>(() =>
            {
                return Database.GetCollection<T>(modelType.Name);
            });

            _lazyGetCollectionTemp = new Lazy<IMongoCollection<T>>(() =>
            {
                return Database.GetCollection<T>(typeof(T).Name + "Temp");
            });
            _lazyGetCollectionTemp48Hr = new Lazy<IMongoCollection<T>>(() =>
            {
                return Database.GetCollection<T>($"{modelType}Temp48Hr");
            });

            _acknowledgment = acknowledgment;
            
            // The shared builder is copied through its string form before it is changed, so the
            // static default is never altered. Example: acknowledgment=false gives a copy with W
            // set to the unacknowledged value, and readFromSecondary keeps its default.
            var urlBuilder = _defaultUrlBuilder;
            if (!acknowledgment || !readFromSecondary)
            {
                urlBuilder = new MongoUrlBuilder(_defaultUrlBuilder.ToString());
                if (!readFromSecondary) urlBuilder.ReadPreference = ReadPreference.PrimaryPreferred;
                if (!acknowledgment) urlBuilder.W = WriteConcern.Unacknowledged.W;
            }

            // The database name comes from the URL builder, so it is always the configured
            // database, whichever copy of the builder was used.
            Database = new MongoClient(urlBuilder.ToMongoUrl()).GetDatabase(urlBuilder.DatabaseName);

            // Builders<T> already exposes these builders as shared objects. The Lazy wrappers only
            // delay the first access.
            _lazyFilterBuilder = new Lazy<FilterDefinitionBuilder<T>>(() =>
            {
                return Builders<T>.Filter;
            });
            _lazyChangeStreamDocumentFilter = new Lazy<FilterDefinitionBuilder<ChangeStreamDocument<T>>>(() =>
            {
                return Builders<ChangeStreamDocument<T>>.Filter;
            });
            _lazyIndexKeysBuilder = new Lazy<IndexKeysDefinitionBuilder<T>>(() =>
            {
                return Builders<T>.IndexKeys;
            });
            _lazySortBuilder = new Lazy<SortDefinitionBuilder<T>>(() =>
            {
                return Builders<T>.Sort;
            });
            _lazyUpdateBuilder = new Lazy<UpdateDefinitionBuilder<T>>(() =>
            {
                return Builders<T>.Update;
            });
            _lazyProjectionBuilder = new Lazy<ProjectionDefinitionBuilder<T>>(() =>
            {
                return Builders<T>.Projection;
            });
            // The GridFS bucket is created against the same database handle as the collections, so
            // it follows the same write concern and read preference.
            _lazyFileSystemBucket = new Lazy<GridFSBucket>(() =>
            {
                return new GridFSBucket(Database);
            });
            // DoUseTempCollection and DoUseTempCollection48Hr use this serializer to render
            // filters to BSON before they inspect the dates.
            _lazyGetSerializer = new Lazy<IBsonSerializer<T>>(() =>
            {
                return BsonSerializer.SerializerRegistry.GetSerializer<T>();
            });
        }

        public IMongoCollection<T> Collection => _lazyGetCollection.Value;
        public IMongoCollection<T> CollectionTemp => _lazyGetCollectionTemp.Value;
        public IMongoCollection<T> CollectionTemp48Hr => _lazyGetCollectionTemp48Hr.Value;
        public IMongoDatabase Database { get; }
        public FilterDefinitionBuilder<T> Filter => _lazyFilterBuilder.Value;
        public FilterDefinitionBuilder<ChangeStreamDocument<T>> ChangeStreamDocumentFilter => _lazyChangeStreamDocumentFilter.Value;
        public IndexKeysDefinitionBuilder<T> IndexKeysBuilder => _lazyIndexKeysBuilder.Value;
        public SortDefinitionBuilder<T> Sort => _lazySortBuilder.Value;
        public UpdateDefinitionBuilder<T> UpdateBuilder => _lazyUpdateBuilder.Value;
        public ProjectionDefinitionBuilder<T> ProjectionBuilder => _lazyProjectionBuilder.Value;
        public IBsonSerializer<T> Serializer => _lazyGetSerializer.Value;

        /// <summary>
        /// Creates a client that is not tied to any repository instance, using the same URL rules
        /// as the constructor.
        /// </summary>
        public static MongoClient NewClient(bool acknowledgment = true, bool readFromSecondary = true)
            => new MongoClient(GetMongoUrl(acknowledgment, readFromSecondary));

        /// <summary>
        /// Repeats the constructor's URL logic. The static builder is returned as-is when both
        /// flags are true and copied otherwise, so callers never change the shared default.
        /// </summary>
        public static MongoUrl GetMongoUrl(bool acknowledgment = true, bool readFromSecondary = true)
        {
            var urlBuilder = _defaultUrlBuilder;
            if (!acknowledgment || !readFromSecondary)
            {
                urlBuilder = new MongoUrlBuilder(_defaultUrlBuilder.ToString());
                if (!readFromSecondary) urlBuilder.ReadPreference = ReadPreference.PrimaryPreferred;
                if (!acknowledgment) urlBuilder.W = WriteConcern.Unacknowledged.W;
            }

            return urlBuilder.ToMongoUrl();
        }

        /// <summary>
        /// Opens a change stream on the main collection only; the temporary copies are never
        /// watched. A failure while opening is logged and produces null, so callers must check the
        /// result.
        /// </summary>
        public IAsyncCursor<ChangeStreamDocument<T>> MongoWatch(FilterDefinition<ChangeStreamDocument<T>> filter, ChangeStreamOptions options = null)
        {
            try
            {
                if (options == null)
                    options = new ChangeStreamOptions();
                // This overrides any FullDocument value the caller set, and it mutates the options
                // object the caller passed in. With UpdateLookup, update events carry the current
                // document.
                options.FullDocument = ChangeStreamFullDocumentOption.UpdateLookup;

                // The filter is applied to change-stream events, not to documents. Build it with
                // ChangeStreamDocumentFilter.
                var pipeline = new EmptyPipelineDefinition<ChangeStreamDocument<T>>().Match(filter);
                return Collection.Watch(pipeline, options);
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }
        #region Public Methods 
        /// <summary>
        /// Virtual, so derived repositories can change how single inserts work. The base version
        /// writes to the main collection first and then to each enabled copy.
        /// </summary>
        public virtual void Insert(T document, InsertOneOptions options = null)
        {
            try
            {
                // If this insert throws, the copies are skipped. If a later copy insert throws,
                // the main collection still holds the document. In both cases the exception is
                // only logged, so the caller cannot tell whether the insert succeeded.
                Collection.InsertOne(document, options);
                if (doUseTempCollection)
                {
                    CollectionTemp.InsertOne(document, options);
                }
                if (doUseTempCollection48Hr)
                {
                    CollectionTemp48Hr.InsertOne(document, options);
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
            }
        }

        /// <summary>
        /// The same order and error handling as the single-document insert, using InsertMany on
        /// each target with the same options.
        /// </summary>
        public void Insert(List<T> document, InsertManyOptions options = null)
        {
            try
            {
                Collection.InsertMany(document, options);
                if (doUseTempCollection)
                {
                    CollectionTemp.InsertMany(document, options);
                }
                if (doUseTempCollection48Hr)
                {
                    CollectionTemp48Hr.InsertMany(document, options);
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
            }
        }

        /// <summary>
        /// Applies the update to every matching document in the main collection, and to the copies
        /// only after the main update has matched something.
        /// </summary>
        public bool Update(FilterDefinition<T> filter, UpdateDefinition<T> update, UpdateOptions options = null)
        {
            try
            {
                var result = Collection.UpdateMany(filter, update, options);
                // In unacknowledged mode the result carries no counts, so _acknowledgment is
                // tested first and MatchedCount is not read. When nothing matches in acknowledged
                // mode, the method returns false and the copies are left untouched.
                if (_acknowledgment && result.MatchedCount == 0)
                {
                    return false;
                }
                // The results of the copy updates are ignored. A copy that lacks the document does
                // not change the return value.
                if (doUseTempCollection)
                {
                    CollectionTemp.UpdateMany(filter, update, options);
                }
                if (doUseTempCollection48Hr)
                {
                    CollectionTemp48Hr.UpdateMany(filter, update, options);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return false;
            }
        }

        /// <summary>
        /// Replaces a single whole document, located with a filter that the callback builds from
        /// the Filter builder. Options such as upsert apply in the same way to each target.
        /// </summary>
        public bool Update(T document, Func<FilterDefinitionBuilder<T>, FilterDefinition<T>> func, UpdateOptions options = null)
        {
            try
            {
                // The callback is evaluated once, and the same filter object is reused for every
                // collection.
                var filter = func(Filter);
                // The main collection is replaced first, then every active copy. The result is
                // not inspected, so true means no exception was thrown, not that a document
                // matched.
                var result = Collection.ReplaceOne(filter, document, options);
                if (doUseTempCollection)
                {
                    CollectionTemp.ReplaceOne(filter, document, options);
                }
                if (doUseTempCollection48Hr)
                {
                    CollectionTemp48Hr.ReplaceOne(filter, document, options);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return false;
            }
        }

        /// <summary>
        /// Deletes every match in the main collection and then in each enabled copy. Any failure is
        /// only logged, and an exception partway through leaves the earlier deletes in place.
        /// </summary>
        public void Delete(FilterDefinition<T> filter)
        {
            try
            {
                Collection.DeleteMany(filter);
                if (doUseTempCollection)
                {
                    CollectionTemp.DeleteMany(filter);
                }
                if (doUseTempCollection48Hr)
                {
                    CollectionTemp48Hr.DeleteMany(filter);
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
            }
        }

        /// <summary>
        /// Routes the query by the dates in the filter: the 48-hour copy is tried first because its
        /// window is narrower, then the 35-day copy, then the main collection.
        /// </summary>
        public T QueryFirstOrDefault(Func<FilterDefinitionBuilder<T>, FilterDefinition<T>> func)
        {
            try
            {
                var filter = func(Filter);
                // Example: with both flags on, a filter date from yesterday passes the 2-day check
                // and reads from the 48-hour copy. A date from ten days ago fails that check,
                // passes the 35-day check, and reads from the temporary collection.
                if (DoUseTempCollection48Hr(filter))
                {
                    return CollectionTemp48Hr.Find(filter).FirstOrDefault();
                }
                else if (DoUseTempCollection(filter))
                {
                    return CollectionTemp.Find(filter).FirstOrDefault();
                }
                return Collection.Find(filter).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
            }
            // Reached only after an exception, so a null or default result can mean either that
            // nothing matched or that the query failed.
            return default(T);
        }

        /// <summary>
        /// Uses the same routing as the overload without a projection. The projection is set on the
        /// find options before the first result is fetched.
        /// </summary>
        public T QueryFirstOrDefault(Func<FilterDefinitionBuilder<T>, FilterDefinition<T>> func, ProjectionDefinition<T> projection)
        {
            try
            {
                var filter = func(Filter);
                if (DoUseTempCollection48Hr(filter))
                {
                    var finder = CollectionTemp48Hr.Find(filter);
                    // The projected document is still deserialized as T, so fields excluded by the
                    // projection are left at their default values.
                    finder.Options.Projection = projection;
                    return finder.FirstOrDefault();
                }
                else if (DoUseTempCollection(filter))
                {
                    var finder = CollectionTemp.Find(filter);
                    finder.Options.Projection = projection;
                    return finder.FirstOrDefault();
                }
                else
                {
                    var finder = Collection.Find(filter);
                    finder.Options.Projection = projection;
                    return finder.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
            }
            
            return default(T);
        }

        /// <summary>
        /// Always reads the main collection, whatever the flags. It has no try/catch, so driver
        /// errors reach the caller instead of producing null.
        /// </summary>
        public List<T> GetAll()
            => Collection.Find(_ => true).ToList();

        /// <summary>
        /// Returns null after a logged failure and an empty list when nothing matches, so callers
        /// can tell these two cases apart.
        /// </summary>
        public List<T> Query(Func<FilterDefinitionBuilder<T>, FilterDefinition<T>> func)
        {
            try
            {
                var filter = func(Filter);
                if (DoUseTempCollection48Hr(filter))
                {
                    return CollectionTemp48Hr.Find(filter).ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    return CollectionTemp.Find(filter).ToList();
                }
                else
                {
                    return Collection.Find(filter).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                // Null here means the query failed. It is not an empty result.
                return null;
            }

        }

        /// <summary>
        /// Same routing and error handling as the overload that takes a builder callback, but with
        /// a filter that has already been built.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    return CollectionTemp48Hr.Find(filter).ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    return CollectionTemp.Find(filter).ToList();
                }
                else
                {
                    return Collection.Find(filter).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// The routing is decided from the filter alone, so the projection never affects which
        /// collection is read.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter, ProjectionDefinition<T> projection)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    var finder = CollectionTemp48Hr.Find(filter);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    var finder = CollectionTemp.Find(filter);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else
                {
                    var finder = Collection.Find(filter);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// Sort is applied before the projection is set, and both are part of the same find
        /// request.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter, ProjectionDefinition<T> projection, SortDefinition<T> sort)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    var finder = CollectionTemp48Hr.Find(filter).Sort(sort);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    var finder = CollectionTemp.Find(filter).Sort(sort);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else
                {
                    var finder = Collection.Find(filter).Sort(sort);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// Page numbers start at 1. For example, PageIndex 3 with PageSize 20 skips 40 documents
        /// and returns up to 20. The same page arithmetic is applied in every branch.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter, ProjectionDefinition<T> projection, SortDefinition<T> sort, Paging paging)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    // Skip and limit are applied after the sort, so a page is only stable when the
                    // sort order is deterministic.
                    var finder = CollectionTemp48Hr.Find(filter)
                                .Sort(sort)
                                .Skip((paging.PageIndex - 1) * paging.PageSize)
                                .Limit(paging.PageSize);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    var finder = CollectionTemp.Find(filter)
                                .Sort(sort)
                                .Skip((paging.PageIndex - 1) * paging.PageSize)
                                .Limit(paging.PageSize);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else
                {
                    var finder = Collection.Find(filter)
                                .Sort(sort)
                                .Skip((paging.PageIndex - 1) * paging.PageSize)
                                .Limit(paging.PageSize);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// Returns at most limit sorted documents from whichever collection the filter routes to,
        /// with the projection applied.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter, ProjectionDefinition<T> projection, SortDefinition<T> sort, int limit)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    var finder = CollectionTemp48Hr.Find(filter).Sort(sort).Limit(limit);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    var finder = CollectionTemp.Find(filter).Sort(sort).Limit(limit);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
                else
                {
                    var finder = Collection.Find(filter).Sort(sort).Limit(limit);
                    finder.Options.Projection = projection;
                    return finder.ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// The same routing as the other Query overloads, with sorting and no paging.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter, SortDefinition<T> sort)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    return CollectionTemp48Hr.Find(filter).Sort(sort).ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    return CollectionTemp.Find(filter).Sort(sort).ToList();
                }
                else
                {
                    return Collection.Find(filter).Sort(sort).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// Uses the same 1-based page arithmetic as the projected paging overload, without a
        /// projection.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter, SortDefinition<T> sort, Paging paging)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    var finder = CollectionTemp48Hr.Find(filter)
                        .Sort(sort)
                        .Skip((paging.PageIndex - 1) * paging.PageSize)
                        .Limit(paging.PageSize);
                    return finder.ToList();
                }
                else if (DoUseTempCollection(filter))
                {
                    var finder = CollectionTemp.Find(filter)
                        .Sort(sort)
                        .Skip((paging.PageIndex - 1) * paging.PageSize)
                        .Limit(paging.PageSize);
                    return finder.ToList();
                }
                else
                {
                    var finder = Collection.Find(filter)
                            .Sort(sort)
                            .Skip((paging.PageIndex - 1) * paging.PageSize)
                            .Limit(paging.PageSize);
                    return finder.ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// doUseTempOnly forces the 35-day collection, bypassing the 48-hour check, the date check
        /// and the doUseTempCollection flag. Otherwise the usual routing applies. Skip and limit
        /// are taken as given.
        /// </summary>
        public List<T> Query(FilterDefinition<T> filter, SortDefinition<T> sort, int skip, int limit, bool doUseTempOnly = false)
        {
            try
            {
                // The 48-hour copy is considered only when the caller has not forced the temporary
                // collection.
                if (!doUseTempOnly && DoUseTempCollection48Hr(filter))
                {
                    var finder = CollectionTemp48Hr.Find(filter)
                        .Sort(sort)
                        .Skip(skip)
                        .Limit(limit);
                    return finder.ToList();
                }
                else if (doUseTempOnly || DoUseTempCollection(filter))
                {
                    var finder = CollectionTemp.Find(filter)
                        .Sort(sort)
                        .Skip(skip)
                        .Limit(limit);
                    return finder.ToList();
                }
                else
                {
                    var finder = Collection.Find(filter)
                            .Sort(sort)
                            .Skip(skip)
                            .Limit(limit);
                    return finder.ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// Counts documents in the same collection that the matching Query overload would read, so
        /// counts and pages stay consistent. A failure returns 0, which looks the same as no
        /// matches.
        /// </summary>
        public long QueryCount(FilterDefinition<T> filter, bool doUseTempOnly = false)
        {
            try
            {
                if (!doUseTempOnly && DoUseTempCollection48Hr(filter))
                {
                    return CollectionTemp48Hr.CountDocuments(filter);
                }
                else if (doUseTempOnly || DoUseTempCollection(filter))
                {
                    return CollectionTemp.CountDocuments(filter);
                }
                else
                {
                    return Collection.CountDocuments(filter);
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return 0;
            }
        }

        /// <summary>
        /// Returns a fluent pipeline that starts with this filter as a match stage on the routed
        /// collection. The pipeline does not run here, so errors during execution reach the caller
        /// and are not caught.
        /// </summary>
        public IAggregateFluent<T> Aggregate(FilterDefinition<T> filter)
        {
            try
            {
                if (DoUseTempCollection48Hr(filter))
                {
                    // Later stages added by the caller also run against the collection chosen
                    // here.
                    return CollectionTemp48Hr.Aggregate().Match(filter);
                }
                else if (DoUseTempCollection(filter))
                {
                    return CollectionTemp.Aggregate().Match(filter);
                }
                else
                {
                    return Collection.Aggregate().Match(filter);
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return null;
            }
        }

        /// <summary>
        /// Creates the index on the main collection, unless the caller asks for copies only, and
        /// then on each enabled copy, all with the same options object.
        /// </summary>
        public void CreateIndex(IndexKeysDefinition<T> keys, CreateIndexOptions options = null, bool doCreateIndexForTempCollectionOnly = false)
        {
            try
            {
                if (options == null)
                    options = new CreateIndexOptions();
                // This always forces a background build and mutates the options object the caller
                // passed in.
                options.Background = true;
                if (!doCreateIndexForTempCollectionOnly)
                {
                    // The main collection's index is created before any expiry is set, so it never
                    // receives one from this method.
                    Collection.Indexes.CreateOne(keys, options);
                }

                if (doUseTempCollection)
                {
                    // Only unique indexes get an expiry on the copies. Example: with both flags
                    // on, ExpireAfter is set to 35 days for the temporary collection and then
                    // overwritten with 2 days for the 48-hour copy, because both use the same
                    // options object.
                    if (options.Unique == true)
                    {
                        options.ExpireAfter = TimeSpan.FromDays(daysForTempCollection);
                    }
                    CollectionTemp.Indexes.CreateOne(keys, options);
                }

                if (doUseTempCollection48Hr)
                {

                    if (options.Unique == true)
                    {
                        options.ExpireAfter = TimeSpan.FromDays(daysForTempCollection48Hr);
                    }
                    CollectionTemp48Hr.Indexes.CreateOne(keys, options);
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
            }
        }
        #endregion
                
        #region Internal Methods
               
        /// <summary>
        /// Returns true only when the 35-day copy is enabled and every date in the filter falls
        /// inside its window. A filter that cannot be rendered is logged and routed to the main
        /// collection.
        /// </summary>
        bool DoUseTempCollection(FilterDefinition<T> filter)
        {
            if (!doUseTempCollection)
                return false;

            try
            {                
              // The filter is rendered to BSON and then written as shell-mode JSON, because that
              // mode prints dates as ISODate("...") literals, the form CheckIfUseTempCollection
              // looks for.
              return CheckIfUseTempCollection(filter.Render(new RenderArgs<T>(Serializer, BsonSerializer.SerializerRegistry)).ToJson(new JsonWriterSettings { OutputMode = JsonOutputMode.Shell }), daysForTempCollection, tempCollectionStarTimeUtc);
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return false;
            }
        }

        /// <summary>
        /// The 2-day counterpart of DoUseTempCollection. It renders the filter the same way but
        /// tests it against the 48-hour window and start time.
        /// </summary>
        bool DoUseTempCollection48Hr(FilterDefinition<T> filter)
        {
            if (!doUseTempCollection48Hr)
                return false;

            try
            {
                var json = filter.Render(new RenderArgs<T>(Serializer, BsonSerializer.SerializerRegistry)).ToJson(new JsonWriterSettings { OutputMode = JsonOutputMode.Shell });
                return CheckIfUseTempCollection(json, daysForTempCollection48Hr, tempCollectionStarTimeUtc48Hr);
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return false;
            }
        }
        
        /// <summary>
        /// Returns true only when the JSON has at least one ISODate literal and none of them is
        /// older than utcNow minus days or earlier than startTime. Example: with days=35, dates
        /// from 3 and 20 days ago give true, but adding one from 40 days ago gives false. A filter
        /// without dates gives false, so it reads the main collection.
        /// </summary>
        static bool CheckIfUseTempCollection(string json, int days, DateTime startTime)
        {
            try
            {
                // The match is non-greedy, so each match runs only up to the first closing
                // parenthesis after ISODate(.
                var matches = Regex.Matches(json, "ISODate\\(.*?\\)");
                if (matches.Count == 0)
                    return false;

                // The current time is read once, so every date in the filter is compared against
                // the same instant.
                var utcNow = DateTimeUtil.UtcNow;
                bool useTempCollection = false;
                foreach (var match in matches)
                {
                    // The wrapper text is stripped and the remaining text is parsed with the
                    // invariant culture. If parsing throws, the exception is caught below and the
                    // method returns false, which sends the query to the main collection.
                    var dateFound = DateTime.Parse(match.ToString().Replace("ISODate(\"", string.Empty)
                                                                                  .Replace("\")", string.Empty),
                                                                                     System.Globalization.CultureInfo.InvariantCulture);
                    // logic to choose which collection should be used is as follows:
                    // temp collection is used ONLY when every date in the filter is within the given number of days of today
                    // and not before the start time; otherwise master collection is used

                    if (utcNow.AddDays(-days) > dateFound
                        || startTime > dateFound)
                    {
                        // One out-of-window date is enough to decide the outcome, so the loop
                        // stops at the first one.
                        useTempCollection = true;
                        break;
                    }
                }

                // The flag is set when a date falls outside the window, so it is negated here:
                // true means every date qualified for the temporary collection.
                return !useTempCollection;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.Error, Logger.Application.DAL);
                return false;
            }
        }
            
        /// <summary>
        /// Disposes the current object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the current object.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls, and a later finalizer run, do nothing.
            if (_disposed)
                return;

            _disposed = true;

            if (disposing)
            {
                // Only an explicit Dispose suppresses finalization. A call from the finalizer
                // already runs during finalization, so it skips this step.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Class destructor that performs cleanup operations before the object is automatically reclaimed by garbage collection.
        /// </summary>
        ~XMongoRepository()
        {
            // Runs only for instances that were never explicitly disposed. It passes false so that
            // finalization is not suppressed from inside the finalizer.
            Dispose(false);
        }

        #endregion
    }
}
