/*
 * Provides typed MongoDB access for one document type T through the legacy driver. Writes go to a
 * main collection and also, when the matching flag is on, to a "Temp" and a "Temp48hr" copy. Reads
 * pick one of these collections by scanning the query's JSON for ISODate(...) values: every date
 * must fall inside a copy's day window and after its start time, and the 48-hour copy is tried
 * before the 35-day one. The constructor fixes read preference, read concern and write concern
 * once, and every method then works through that one database handle. The type parameter TU only
 * selects the read preference.
 */
using _torveRen.Common.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.IO;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using _torveRen.Data.Framework.Criteria;
using System.Text.RegularExpressions;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Framework.Context
{
  public class MongoBase<T, TU> : IDisposable
  {
    /// <summary>
    /// Database handle that every method uses. The constructor replaces it with copies that carry
    /// the chosen read preference, read concern and write concern.
    /// </summary>
    protected MongoDatabase database;
    /// <summary>
    /// Nothing in this class sets these flags, so they stay false unless changed elsewhere. While
    /// false, writes touch only the main collection and date routing always picks the main
    /// collection.
    /// </summary>
    protected bool doUseTempCollection;
    protected bool doUseTempCollection48Hr;
    /// <summary>
    /// Day windows for date routing. A query can be served by a copy only if every date in it is
    /// newer than now minus this many days.
    /// </summary>
    const int daysForTempCollection = 35;
    const int daysForTempCollection48Hr = 2;
    /// <summary>
    /// Earliest date each copy is taken to hold. The default of DateTime.MinValue is earlier than
    /// any parsed date, so on its own it never rules out a copy.
    /// </summary>
    protected DateTime tempCollectionStarTimeUtc = DateTime.MinValue;
    protected DateTime tempCollectionStarTimeUtc48Hr = DateTime.MinValue;

    /// <summary>
    /// The DeviceGps type is mapped to a fixed, different collection name. Every other type uses
    /// its own name.
    /// </summary>
    readonly string collectionName = typeof(T).Name == "DeviceGps" ? "deleted-DeviceGps-cb35a984-71fc-4603-96e4-84162bbeb31b" : typeof(T).Name;
    /// <summary>
    /// The copy names come from the type name rather than collectionName, so for DeviceGps they do
    /// not follow the mapped main name.
    /// </summary>
    readonly string collectionNameTemp = typeof(T).Name + "Temp";
    readonly string collectionNameTemp48Hr = typeof(T).Name + "Temp48hr";

    // Dates are written as ISODate(...) only in shell mode, which the date routing below reads.
    static readonly JsonWriterSettings shellJson = new() { OutputMode = JsonOutputMode.Shell };

    /// <summary>
    /// When false, duplicate-key errors in MongoAdd(T), MongoAddBatch and MongoSave are swallowed
    /// instead of rethrown.
    /// </summary>
    private readonly bool doThrowDuplicateKeyException;
    private readonly bool doThrowBulkWriteException;

    /// <summary>
    /// The driver's With... calls return new handles rather than changing the current one, so each
    /// result is assigned back to database. Only the last write concern and read preference chosen
    /// here take effect.
    /// </summary>
    protected MongoBase(bool acknowledgment = true, bool doThrowDuplicateKeyException = true,
      bool doThrowBulkWriteException = true, bool doUseOnlineArchive = false)
    {
      this.doThrowDuplicateKeyException = doThrowDuplicateKeyException;
      this.doThrowBulkWriteException = doThrowBulkWriteException;

      // Passing MongoSecondary as TU selects reads from the nearest member with 90 seconds of
      // allowed staleness. Any other TU reads from the primary when it is available.
      var useSecondaryReadPreference = typeof(TU) == typeof(MongoSecondary);
      // doUseOnlineArchive chooses which shared connection instance supplies the server and the
      // database name.
      this.database = !doUseOnlineArchive ?
        MongoConnection.Instance.mongoServer.GetDatabase(MongoConnection.Instance.mongoManager.Database) :
        MongoConnection.InstanceWithArchive.mongoServer.GetDatabase(MongoConnection.InstanceWithArchive.mongoManager.Database);
      this.database = this.database.WithReadPreference(useSecondaryReadPreference ? ReadPreference.Nearest.With(TimeSpan.FromSeconds(90)) : ReadPreference.PrimaryPreferred);
      this.database = this.database.WithReadConcern(ReadConcern.Majority);
      // With acknowledgment false, writes are sent unacknowledged, so server-side errors such as
      // duplicate keys may never reach the catch blocks below.
      this.database = this.database.WithWriteConcern(acknowledgment ? WriteConcern.WMajority : WriteConcern.Unacknowledged); // see here https://docs.mongodb.com/manual/reference/write-concern/ (write concern class, May 2017)
    }
    
    /// <summary>
    /// Gives the stored field path of a member of T. The "$" prefix makes it a field reference for
    /// aggregation stages. For example, x =&gt; x.Id mapped with [BsonId] gives "_id", or "$_id"
    /// with includeDollar.
    /// </summary>
    protected string PropertyName(Expression<Func<T, object>> element, bool includeDollar = false)
    {
      var memberName = ElementPath(element);
      return includeDollar ? "$" + memberName : memberName;
    }
    /// <summary>
    /// Same as the overload above, but for a member of some other mapped type U, such as an
    /// embedded document.
    /// </summary>
    protected string PropertyName<U>(Expression<Func<U, object>> element, bool includeDollar = false)
    {
      var memberName = ElementPath(element);
      return includeDollar ? "$" + memberName : memberName;
    }

    /// <summary>
    /// The stored path of a member selector: each member's element name in its class map (so a
    /// [BsonId] Id is "_id"), joined with dots for x => x.A.B.
    /// </summary>
    private static string ElementPath(LambdaExpression element)
    {
      // Selectors typed to return object wrap value-type members in a Convert node, so that
      // wrapper is removed before walking the member chain.
      var body = element.Body is UnaryExpression unary ? unary.Operand : element.Body;
      var names = new List<string>();
      // The walk starts at the outermost member and moves inward, so each name is inserted at the
      // front. For x => x.A.B, B is visited first and A second, giving the list [A, B] and the
      // path "A.B".
      for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
      {
        var classMap = BsonClassMap.LookupClassMap(member.Member.DeclaringType);
        // Falls back to the CLR member name when the class map has no member map for that name.
        names.Insert(0, classMap.GetMemberMap(member.Member.Name)?.ElementName ?? member.Member.Name);
      }
      // Returns null when the body is not a member access, for example a method call.
      return names.Count == 0 ? null : string.Join(".", names);
    }

    /// <summary>
    /// Removes every document that matches the query, using one unordered bulk operation per
    /// collection. The main collection is cleared first. If it throws, the copies are left
    /// untouched.
    /// </summary>
    internal void MongoDeleteBulk(IMongoQuery query)
    {
      var bulk = database.GetCollection<T>(collectionName).InitializeUnorderedBulkOperation();
      bulk.Find(query).Remove();
      bulk.Execute();

      if (doUseTempCollection)
      {
        var bulkTemp = database.GetCollection<T>(collectionNameTemp).InitializeUnorderedBulkOperation();
        bulkTemp.Find(query).Remove();
        bulkTemp.Execute();
      }
      if (doUseTempCollection48Hr)
      {
        var bulkTemp48Hr = database.GetCollection<T>(collectionNameTemp48Hr).InitializeUnorderedBulkOperation();
        bulkTemp48Hr.Find(query).Remove();
        bulkTemp48Hr.Execute();
      }
    }

    /// <summary>
    /// Same deletion without bulk operations, with the main collection first and then each enabled
    /// copy.
    /// </summary>
    internal void MongoDelete(IMongoQuery query)
    {
      database.GetCollection<T>(collectionName).Remove(query);

      if (doUseTempCollection)
      {
        database.GetCollection<T>(collectionNameTemp).Remove(query);
      }
      if (doUseTempCollection48Hr)
      {
        database.GetCollection<T>(collectionNameTemp48Hr).Remove(query);
      }

    }

    /// <summary>
    /// The catch covers all three inserts. A duplicate key on the main collection therefore skips
    /// the copies even when the exception is swallowed.
    /// </summary>
    internal void MongoAdd(T item)
    {
      try
      {
        database.GetCollection<T>(collectionName).Insert(item);

        if (doUseTempCollection)
        {
          database.GetCollection<T>(collectionNameTemp).Insert(item);
        }
        if (doUseTempCollection48Hr)
        {
          database.GetCollection<T>(collectionNameTemp48Hr).Insert(item);
        }
      }
      catch (MongoDuplicateKeyException)
      {
        if (doThrowDuplicateKeyException)
          throw;
      }
    }

    /// <summary>
    /// Uses the caller's write concern instead of the database default. It reports a duplicate key
    /// by returning false, whatever doThrowDuplicateKeyException says. As above, a duplicate on the
    /// main collection skips the copies.
    /// </summary>
    internal bool MongoAdd(T item, WriteConcern writeConcern)
    {
      try
      {
        database.GetCollection<T>(collectionName).Insert(item, writeConcern);

        if (doUseTempCollection)
        {
          database.GetCollection<T>(collectionNameTemp).Insert(item, writeConcern);
        }
        if (doUseTempCollection48Hr)
        {
          database.GetCollection<T>(collectionNameTemp48Hr).Insert(item, writeConcern);
        }
        return true;
      }
      catch (MongoDuplicateKeyException)
      {
        return false;
      }
    }

    /// <summary>
    /// A null options value is replaced with acknowledged writes and no insert flags. The method
    /// returns true on every path that does not throw, so its result does not show whether a
    /// duplicate was skipped.
    /// </summary>
    protected bool MongoAddBatch(List<T> items, MongoInsertOptions options)
    {
      try
      {
        if (options == null)
        {
          options = new MongoInsertOptions()
          {
            WriteConcern = WriteConcern.Acknowledged,
            Flags = InsertFlags.None
          };
        }

        database.GetCollection<T>(collectionName).InsertBatch(items, options);

        if (doUseTempCollection)
        {
          database.GetCollection<T>(collectionNameTemp).InsertBatch(items, options);
        }
        if (doUseTempCollection48Hr)
        {
          database.GetCollection<T>(collectionNameTemp48Hr).InsertBatch(items, options);
        }
        return true;
      }
      catch (MongoDuplicateKeyException)
      {
        if (doThrowDuplicateKeyException)
          throw;
      }
      return true;
    }

    /// <summary>
    /// Save replaces the document with the same id or inserts it if there is none. The same
    /// duplicate-key handling as MongoAdd applies.
    /// </summary>
    internal void MongoSave(T item)
    {
      try
      {
        database.GetCollection<T>(collectionName).Save(item);

        if (doUseTempCollection)
        {
          database.GetCollection<T>(collectionNameTemp).Save(item);
        }
        if (doUseTempCollection48Hr)
        {
          database.GetCollection<T>(collectionNameTemp48Hr).Save(item);
        }
      }
      catch (MongoDuplicateKeyException)
      {
        if (doThrowDuplicateKeyException)
          throw;
      }
    }

    /// <summary>
    /// Applies the same query and update to the main collection and each enabled copy. No flags are
    /// given here, so the driver's defaults apply, which in the legacy API means no upsert and a
    /// single document.
    /// </summary>
    internal void MongoUpdate(IMongoQuery query, IMongoUpdate update)
    {
      database.GetCollection<T>(collectionName).Update(query, update);

      if (doUseTempCollection)
      {
        database.GetCollection<T>(collectionNameTemp).Update(query, update);
      }
      if (doUseTempCollection48Hr)
      {
        database.GetCollection<T>(collectionNameTemp48Hr).Update(query, update);
      }
    }

    /// <summary>
    /// Flags such as Multi or Upsert apply identically to every collection. An upsert can therefore
    /// create a document in a copy even when the main collection already had one.
    /// </summary>
    internal void MongoUpdate(IMongoQuery query, IMongoUpdate update, UpdateFlags flags)
    {
      database.GetCollection<T>(collectionName).Update(query, update, flags);

      if (doUseTempCollection)
      {
        database.GetCollection<T>(collectionNameTemp).Update(query, update, flags);
      }
      if (doUseTempCollection48Hr)
      {
        database.GetCollection<T>(collectionNameTemp48Hr).Update(query, update, flags);
      }
    }

    /// <summary>
    /// Like the overload above, with the caller's write concern used for every collection.
    /// </summary>
    internal void MongoUpdate(IMongoQuery query, IMongoUpdate update, UpdateFlags flags, WriteConcern writeConcern)
    {
      database.GetCollection<T>(collectionName).Update(query, update, flags, writeConcern);

      if (doUseTempCollection)
      {
        database.GetCollection<T>(collectionNameTemp).Update(query, update, flags, writeConcern);
      }
      if (doUseTempCollection48Hr)
      {
        database.GetCollection<T>(collectionNameTemp48Hr).Update(query, update, flags, writeConcern);
      }
    }

    /// <summary>
    /// One FindAndModify argument set is reused for each collection. The modified document the
    /// server returns is not passed back to the caller.
    /// </summary>
    internal void FindAndModify(IMongoQuery query, IMongoUpdate update, bool upsert)
    {
      var args = new FindAndModifyArgs
      {
        Query = query,
        Update = update,
        Upsert = upsert,
        VersionReturned = FindAndModifyDocumentVersion.Modified
      };
      database.GetCollection<T>(collectionName).FindAndModify(args);

      if (doUseTempCollection)
      {
        database.GetCollection<T>(collectionNameTemp).FindAndModify(args);
      }
      if (doUseTempCollection48Hr)
      {
        database.GetCollection<T>(collectionNameTemp48Hr).FindAndModify(args);
      }
    }

    /// <summary>
    /// Counts in the first collection whose date window accepts every ISODate in the query. A query
    /// with no dates counts the main collection.
    /// </summary>
    internal long MongoCount(IMongoQuery query)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Count(query);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Count(query);
      }
      return database.GetCollection<T>(collectionName).Count(query);
    }

    /// <summary>
    /// The map-reduce runs on one collection chosen by the same routing as MongoCount. The query
    /// and sort limit the input documents.
    /// </summary>
    internal MapReduceResult MongoMapReduce(BsonJavaScript map, BsonJavaScript reduce, IMongoQuery query, IMongoSortBy sort)
    {
      var args = new MapReduceArgs
      {
        Query = query,
        MapFunction = map,
        ReduceFunction = reduce,
        SortBy = sort
      };
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).MapReduce(args);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).MapReduce(args);
      }
      return database.GetCollection<T>(collectionName).MapReduce(args);
    }

    /// <summary>
    /// Same routing without a sort on the input.
    /// </summary>
    internal MapReduceResult MongoMapReduce(BsonJavaScript map, BsonJavaScript reduce, IMongoQuery query)
    {
      var args = new MapReduceArgs
      {
        Query = query,
        MapFunction = map,
        ReduceFunction = reduce
      };
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).MapReduce(args);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).MapReduce(args);
      }
      return database.GetCollection<T>(collectionName).MapReduce(args);
    }

    /// <summary>
    /// With no query there are no dates to test, so this always runs on the main collection.
    /// </summary>
    internal MapReduceResult MongoMapReduce(BsonJavaScript map, BsonJavaScript reduce)
    {
      var args = new MapReduceArgs
      {
        MapFunction = map,
        ReduceFunction = reduce
      };
      return database.GetCollection<T>(collectionName).MapReduce(args);
    }

    /// <summary>
    /// The pipeline is serialized in shell mode so dates appear as ISODate(...) for routing. Dates
    /// in any stage, not just $match, take part. AllowDiskUse lets large stages spill to disk on
    /// the server.
    /// </summary>
    internal IEnumerable<BsonDocument> MongoAggregate(params BsonDocument[] operations)
    {
      var args = new AggregateArgs
      {
        Pipeline = operations,
        AllowDiskUse = true
      };

      if (DoUseTempCollection48Hr(operations.ToJson(shellJson)))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Aggregate(args);
      }
      if (DoUseTempCollection(operations.ToJson(shellJson)))
      {
        return database.GetCollection<T>(collectionNameTemp).Aggregate(args);
      }
      return database.GetCollection<T>(collectionName).Aggregate(args);
    }

    /// <summary>
    /// useTempCollection false forces the main collection. A call that passes only documents binds
    /// to the params overload above, so this one is reached only with an explicit bool.
    /// </summary>
    internal IEnumerable<BsonDocument> MongoAggregate(bool useTempCollection = true, params BsonDocument[] operations)
    {
      var args = new AggregateArgs
      {
        Pipeline = operations,
        AllowDiskUse = true
      };
      if (!useTempCollection)
      {
        return database.GetCollection<T>(collectionName).Aggregate(args);
      }
      if (DoUseTempCollection48Hr(operations.ToJson(shellJson)))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Aggregate(args);
      }
      if (DoUseTempCollection(operations.ToJson(shellJson)))
      {
        return database.GetCollection<T>(collectionNameTemp).Aggregate(args);
      }
      return database.GetCollection<T>(collectionName).Aggregate(args);
    }

    /// <summary>
    /// SetLimit(1) with SingleOrDefault gives the first document in sort order, or default(T) when
    /// nothing matches.
    /// </summary>
    internal T MongoSingle(IMongoQuery query, IMongoSortBy sortBy, bool useTempCollections = true)
    {
      // useTempCollections false skips date routing and reads the main collection.
      if (!useTempCollections)
      {
        return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetLimit(1).SingleOrDefault();
      }
      return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetLimit(1).SingleOrDefault();
    }

    /// <summary>
    /// doUseTempCollectionOnly reads the 35-day copy without checking its flag or the query dates.
    /// The fields projection limits which members are filled in.
    /// </summary>
    internal T MongoSingle(IMongoQuery query, IMongoSortBy sortBy, IMongoFields fields, bool doUseTempCollectionOnly = false)
    {
      if (doUseTempCollectionOnly)
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(1).SingleOrDefault();
      }
      return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(1).SingleOrDefault();
    }

    /// <summary>
    /// Tries the 48-hour copy, then the 35-day copy, then the main collection, and returns the
    /// first hit. This ignores both flags and the query dates, and can take up to three round
    /// trips.
    /// </summary>
    internal T NewMongoSingle(IMongoQuery query, IMongoSortBy sortBy, IMongoFields fields)
    {
      var record = database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(1).SingleOrDefault();
      return record == null ?
        (
          database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(1).SingleOrDefault() ?? 
          database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(1).SingleOrDefault()
        ) : record;
    }

    /// <summary>
    /// Same three-step fallback without a projection.
    /// </summary>
    internal T NewMongoSingle(IMongoQuery query, IMongoSortBy sortBy)
    {
      var record = database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetLimit(1).SingleOrDefault();
      return record == null ?
        (
          database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetLimit(1).SingleOrDefault() ??
          database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetLimit(1).SingleOrDefault()
        ) : record;
    }

    /// <summary>
    /// FindOne reads only the main collection, with no sort or routing.
    /// </summary>
    internal T MongoSingleFindOne(IMongoQuery query)
    {
      return database.GetCollection<T>(collectionName).FindOne(query);
    }

    /// <summary>
    /// Same routing as the other MongoSingle overloads, with a projection and no sort.
    /// </summary>
    internal T MongoSingle(IMongoQuery query, IMongoFields fields, bool useTempCollections = true)
    {
      if (!useTempCollections)
      {
        return database.GetCollection<T>(collectionName).Find(query).SetFields(fields).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetFields(fields).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetFields(fields).SetLimit(1).SingleOrDefault();
      }
      return database.GetCollection<T>(collectionName).Find(query).SetFields(fields).SetLimit(1).SingleOrDefault();
    }

    /// <summary>
    /// Same routing with no sort and no projection, so which matching document comes back is up to
    /// the server.
    /// </summary>
    internal T MongoSingle(IMongoQuery query, bool useTempCollections = true)
    {
      if (!useTempCollections)
      {
        return database.GetCollection<T>(collectionName).Find(query).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetLimit(1).SingleOrDefault();
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetLimit(1).SingleOrDefault();
      }
      return database.GetCollection<T>(collectionName).Find(query).SetLimit(1).SingleOrDefault();
    }

    /// <summary>
    /// Exposes the whole main collection as a LINQ query. Nothing is fetched until it is
    /// enumerated.
    /// </summary>
    internal IEnumerable<T> MongoSelect()
    {
      return database.GetCollection<T>(collectionName).AsQueryable();
    }

    /// <summary>
    /// Returns a cursor from the routed collection. The query runs only when the result is
    /// enumerated.
    /// </summary>
    internal IEnumerable<T> MongoSelect(IMongoQuery query)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query);
      }
      return database.GetCollection<T>(collectionName).Find(query);
    }

    /// <summary>
    /// Distinct values of field among matching documents, read from the routed collection.
    /// </summary>
    internal IEnumerable<BsonValue> MongoDistinct(IMongoQuery query, string field)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Distinct(field, query);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Distinct(field, query);
      }
      return database.GetCollection<T>(collectionName).Distinct(field, query);
    }

    /// <summary>
    /// Same routing as MongoSelect(query), with at most limit documents.
    /// </summary>
    internal IEnumerable<T> MongoSelect(IMongoQuery query, int limit)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetLimit(limit);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetLimit(limit);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetLimit(limit);
    }

    /// <summary>
    /// doUseTempCollectionOnly sends the query to the 35-day copy whatever its flag or the query
    /// dates are.
    /// </summary>
    internal IEnumerable<T> MongoSelect(IMongoQuery query, IMongoFields fields, bool doUseTempCollectionOnly = false)
    {
      if (doUseTempCollectionOnly)
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetFields(fields);
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetFields(fields);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetFields(fields);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetFields(fields);
    }

    /// <summary>
    /// Sort, projection and limit together. With doUseTempCollectionOnly, only the 35-day copy is
    /// read.
    /// </summary>
    internal IEnumerable<T> MongoSelect(IMongoQuery query, IMongoSortBy sortBy, IMongoFields fields, int numberOfRecords, bool doUseTempCollectionOnly = false)
    {
      if (doUseTempCollectionOnly)
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(numberOfRecords);
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(numberOfRecords);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(numberOfRecords);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetFields(fields).SetLimit(numberOfRecords);
    }

    internal IEnumerable<T> MongoSelect(IMongoQuery query, IMongoFields fields, int numberOfRecords, bool doUseTempCollectionOnly = false)
    {
      if (doUseTempCollectionOnly)
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetFields(fields).SetLimit(numberOfRecords);
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetFields(fields).SetLimit(numberOfRecords);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetFields(fields).SetLimit(numberOfRecords);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetFields(fields).SetLimit(numberOfRecords);
    }
    /// <summary>
    /// Reads the routed collection as object rather than T, so results are not bound to T's class
    /// map.
    /// </summary>
    internal IEnumerable<object> MongoSelectSpecial(IMongoQuery query, IMongoFields fields)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<object>(collectionNameTemp48Hr).Find(query).SetFields(fields);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<object>(collectionNameTemp).Find(query).SetFields(fields);
      }
      return database.GetCollection<object>(collectionName).Find(query).SetFields(fields);
    }

    /// <summary>
    /// Routed query with both sort and projection and no limit.
    /// </summary>
    internal IEnumerable<T> MongoSelect(IMongoQuery query, IMongoSortBy sortBy, IMongoFields fields)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetFields(fields);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetFields(fields);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetFields(fields);
    }

    internal IEnumerable<T> MongoSelect(IMongoQuery query, IMongoSortBy sortBy)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy);
    }

    internal IEnumerable<T> MongoSelect(IMongoQuery query, IMongoSortBy sortBy, int numberOfRecords, bool useTempCollection = true)
    {
      if (!useTempCollection)
      {
        return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetLimit(numberOfRecords);
      }
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetLimit(numberOfRecords);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetLimit(numberOfRecords);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetLimit(numberOfRecords);
    }

    /// <summary>
    /// PageIndex is 1-based. For example, PageIndex 3 with PageSize 20 skips 40 documents and
    /// returns the next 20.
    /// </summary>
    internal IEnumerable<T> MongoSelect(IMongoQuery query, IMongoSortBy sortBy, Paging paging)
    {
      if (DoUseTempCollection48Hr(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp48Hr).Find(query).SetSortOrder(sortBy).SetSkip((paging.PageIndex - 1) * paging.PageSize).SetLimit(paging.PageSize);
      }
      if (DoUseTempCollection(query.ToJson()))
      {
        return database.GetCollection<T>(collectionNameTemp).Find(query).SetSortOrder(sortBy).SetSkip((paging.PageIndex - 1) * paging.PageSize).SetLimit(paging.PageSize);
      }
      return database.GetCollection<T>(collectionName).Find(query).SetSortOrder(sortBy).SetSkip((paging.PageIndex - 1) * paging.PageSize).SetLimit(paging.PageSize);
    }

    /// <summary>
    /// Works on the main collection only. Sorting is applied before paging, so a page is cut from
    /// the sorted order. A null argument skips that step.
    /// </summary>
    internal IEnumerable<T> MongoSelect(Paging paging, Sorting<T> sorting)
    {
      var collection = database.GetCollection<T>(collectionName).AsQueryable();
      if (sorting != null)
        collection = collection.Sort(sorting);
      if (paging != null)
        collection = collection.Page(paging);

      return collection;
    }

    /// <summary>
    /// LINQ overloads do no date routing, because the filter is an expression tree rather than
    /// JSON.
    /// </summary>
    internal IEnumerable<T> MongoSelect(Expression<Func<T, bool>> expression)
    {
      return MongoSelect(expression, null, null);
    }

    internal IEnumerable<T> MongoSelect(Expression<Func<T, bool>> expression, Paging paging)
    {
      return MongoSelect(expression, paging, null);
    }

    /// <summary>
    /// doUseTempCollectionOnly switches the whole query to the 35-day copy. Otherwise the main
    /// collection is read.
    /// </summary>
    internal IEnumerable<T> MongoSelect(Expression<Func<T, bool>> expression, Paging paging, Sorting<T> sorting, bool doUseTempCollectionOnly = false)
    {
      var collection = doUseTempCollectionOnly ?
        database.GetCollection<T>(collectionNameTemp).AsQueryable<T>().Where(expression) :
        database.GetCollection<T>(collectionName).AsQueryable<T>().Where(expression)
      ;
      if (sorting != null)
        collection = collection.Sort(sorting);
      if (paging != null)
        collection = collection.Page(paging);

      return collection;
    }

    internal void MongoCreateUniqueIndexAndDropDups(bool isAscendingOrder, params Expression<Func<T, object>>[] expressions)
    {
      // All keys share one direction. The index name is the stored paths joined with "_" in lower
      // case, so fields "DeviceId" and "Time" give "deviceid_time".
      var fields = new string[expressions.Length];

      for (var i = 0; i < expressions.Length; i++)
      {
        fields[i] = ElementPath(expressions[i]);
      }

      var indexName = string.Join("_", fields).ToLower();

      // This targets the collection named after T. That differs from collectionName when the type
      // is DeviceGps. Duplicate documents are dropped while the unique index is built,
      // on servers that still honour dropDups.
      database.GetCollection<T>(typeof(T).Name).CreateIndex(isAscendingOrder ? IndexKeys.Ascending(fields) : IndexKeys.Descending(fields),
        IndexOptions.SetName(indexName).SetDropDups(true).SetUnique(true).SetBackground(true));
    }

    /// <summary>
    /// Builds one index with the same keys and name on the main collection, unless
    /// doCreateForTemCollectionOnly is set, and on each enabled copy. The copies also get a TTL, so
    /// the server deletes documents once the indexed date is older than it.
    /// </summary>
    internal void MongoCreateIndex(bool isUnique, bool isAscendingOrder, bool doCreateForTemCollectionOnly,
      params Expression<Func<T, object>>[] expressions)
    {
      var fields = new string[expressions.Length];
      for (var i = 0; i < expressions.Length; i++)
      {
        fields[i] = ElementPath(expressions[i]);
      }

      var indexName = string.Join("_", fields).ToLower();

      if (!doCreateForTemCollectionOnly)
      {
        // create index for the main collection!!!!!!!!!!!!!!!!!!
        database.GetCollection<T>(collectionName).CreateIndex(isAscendingOrder ? IndexKeys.Ascending(fields) : IndexKeys.Descending(fields),
          IndexOptions.SetName(indexName).SetUnique(isUnique).SetBackground(true));
      }

      // The 35-day copy keeps documents for 40 days. This leaves 5 days beyond the routing window,
      // so documents that routing still sends readers to are not yet expired.
      if (doUseTempCollection)
      {
        database.GetCollection<T>(collectionNameTemp).CreateIndex(isAscendingOrder ? IndexKeys.Ascending(fields) : IndexKeys.Descending(fields),
          IndexOptions.SetName(indexName).SetUnique(isUnique).SetTimeToLive(TimeSpan.FromDays(daysForTempCollection + 5)).SetBackground(true));
      }

      // The 48-hour copy's TTL equals its routing window of two days.
      if (doUseTempCollection48Hr)
      {
        database.GetCollection<T>(collectionNameTemp48Hr).CreateIndex(isAscendingOrder ? IndexKeys.Ascending(fields) : IndexKeys.Descending(fields),
          IndexOptions.SetName(indexName).SetUnique(isUnique).SetTimeToLive(TimeSpan.FromDays(daysForTempCollection48Hr)).SetBackground(true));
      }
    }

    /// <summary>
    /// Creates an index on the main collection only, with a TTL chosen by the caller.
    /// </summary>
    internal void MongoCreateIndex(bool isUnique, bool isAscendingOrder, TimeSpan timeToLive, params Expression<Func<T, object>>[] expressions)
    {
      var fields = new string[expressions.Length];
      for (var i = 0; i < expressions.Length; i++)
      {
        fields[i] = ElementPath(expressions[i]);
      }

      var indexName = string.Join("_", fields).ToLower();

      database.GetCollection<T>(collectionName).CreateIndex(isAscendingOrder ? IndexKeys.Ascending(fields) : IndexKeys.Descending(fields),
        IndexOptions.SetName(indexName).SetUnique(isUnique).SetTimeToLive(timeToLive).SetBackground(true));
    }

    /// <summary>
    /// A copy is used only if its flag is on and every date in the JSON fits its window.
    /// </summary>
    bool DoUseTempCollection(string json)
    {
      return doUseTempCollection && CheckIfUseTempCollection(json, daysForTempCollection, tempCollectionStarTimeUtc);
    }

    bool DoUseTempCollection48Hr(string json)
    {
      return doUseTempCollection48Hr && CheckIfUseTempCollection(json, daysForTempCollection48Hr, tempCollectionStarTimeUtc48Hr);
    }

    /// <summary>
    /// Returns true only when the JSON contains at least one ISODate(...) and no such date is older
    /// than now minus days or earlier than startTime. For example, with days = 2, a filter with one
    /// date from yesterday qualifies, but adding a date from three days ago sends the query to the
    /// main collection.
    /// </summary>
    static bool CheckIfUseTempCollection(string json, int days, DateTime startTime)
    {
      // Non-greedy matching ends each match at the first closing parenthesis, so separate dates
      // are matched one by one.
      var matches = Regex.Matches(json, "ISODate\\(.*?\\)");
      if (matches.Count == 0)
      {
        return false;
      }
      var nowUtc = DateTimeUtil.UtcNow;
      var issue = false;
      foreach (var value in matches)
      {
        // Stripping the ISODate(" wrapper and the closing ") leaves the bare date text, which is
        // parsed with the invariant culture. Text that does not parse makes DateTime.Parse throw.
        var dateFromJson = DateTime.Parse(value.ToString().Replace("ISODate(\"", string.Empty).Replace("\")", string.Empty),
          CultureInfo.InvariantCulture);
        // One date outside the window is enough to refuse the copy, so the loop stops at the first
        // one.
        if (nowUtc.AddDays(-days) > dateFromJson || startTime > dateFromJson)
        {
          issue = true;
          break;
        }
      }
      return !issue;
    }


    public void Dispose()
    {
      // no unmanaged resources used in the class but just to make the compiler
      // not to be bothered by this missing Dispose method
    }
  }
}
