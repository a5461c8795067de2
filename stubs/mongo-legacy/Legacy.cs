// Small replacement of the legacy MongoDB C# driver API (the mongocsharpdriver package is not served),
// written for this project from its callers (Framework/Context/MongoBase.cs, MongoConnection.cs): the
// MongoServer / MongoDatabase / MongoCollection<T> / MongoCursor<T> members they call, each done with the
// collection calls of MongoDB.Driver 3.x; map-reduce runs the server's mapReduce command.
using System.Collections;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver.GridFS;
using MongoDB.Driver.Builders;

namespace MongoDB.Driver
{
  public static class MongoLegacyExtensions
  {
    public static MongoServer GetServer(this MongoClient client) => new(client);
    public static IQueryable<T> AsQueryable<T>(this MongoCollection<T> collection) => collection.Collection.AsQueryable();

    /// <summary>Each builder holds a plain BsonDocument (the driver would serialize a BsonDocument subclass as a class).</summary>
    internal static BsonDocument Doc(object builder) => builder switch
    {
      QueryDocument q => q.Document, UpdateBuilder u => u.Document, FieldsBuilder f => f.Document, SortByBuilder s => s.Document, _ => null
    };
    internal static BsonDocument Filter(IMongoQuery query) => Doc(query) ?? new BsonDocument();
  }

  public class MongoServer(MongoClient client)
  {
    public MongoDatabase GetDatabase(string name) => new(client.GetDatabase(name));
  }

  public class MongoDatabase(IMongoDatabase database)
  {
    public MongoCollection<T> GetCollection<T>(string name) => new(database.GetCollection<T>(name));
    public MongoDatabase WithReadPreference(ReadPreference readPreference) => new(database.WithReadPreference(readPreference));
    public MongoDatabase WithReadConcern(ReadConcern readConcern) => new(database.WithReadConcern(readConcern));
    public MongoDatabase WithWriteConcern(WriteConcern writeConcern) => new(database.WithWriteConcern(writeConcern));
    public MongoGridFS GridFS => new(database);
  }

  [Flags] public enum InsertFlags { None = 0, ContinueOnError = 1 }
  public enum FindAndModifyDocumentVersion { Original, Modified }

  public class MongoInsertOptions
  {
    public WriteConcern WriteConcern { get; set; }
    public InsertFlags Flags { get; set; }
  }

  public class FindAndModifyArgs
  {
    public IMongoQuery Query { get; set; }
    public IMongoUpdate Update { get; set; }
    public bool Upsert { get; set; }
    public FindAndModifyDocumentVersion VersionReturned { get; set; }
  }

  public class MapReduceArgs
  {
    public IMongoQuery Query { get; set; }
    public BsonJavaScript MapFunction { get; set; }
    public BsonJavaScript ReduceFunction { get; set; }
    public IMongoSortBy SortBy { get; set; }
  }

  public class AggregateArgs
  {
    public IEnumerable<BsonDocument> Pipeline { get; set; }
    public bool AllowDiskUse { get; set; }
  }

  /// <summary>The reply of an inline mapReduce command; each result is { _id, value }.</summary>
  public class MapReduceResult(BsonDocument response)
  {
    public IEnumerable<T> GetResultsAs<T>() => response["results"].AsBsonArray.Select(r => BsonSerializer.Deserialize<T>(r.AsBsonDocument));
  }

  public class MongoCollection<T>(IMongoCollection<T> collection)
  {
    internal IMongoCollection<T> Collection => collection;
    IMongoCollection<BsonDocument> Documents => collection.Database.GetCollection<BsonDocument>(collection.CollectionNamespace.CollectionName, collection.Settings);
    static BsonDocument Filter(IMongoQuery query) => MongoLegacyExtensions.Filter(query);
    static BsonDocument Doc(object builder) => MongoLegacyExtensions.Doc(builder);

    public MongoCursor<T> Find(IMongoQuery query) => new(collection, Filter(query));
    public T FindOne(IMongoQuery query) => Find(query).SetLimit(1).FirstOrDefault();
    public long Count(IMongoQuery query) => collection.CountDocuments(Filter(query));
    public IEnumerable<BsonValue> Distinct(string key, IMongoQuery query) => Documents.Distinct<BsonValue>(key, Filter(query)).ToList();

    public void Insert(T document) => Write(() => collection.InsertOne(document));
    public void Insert(T document, WriteConcern writeConcern) => Write(() => collection.WithWriteConcern(writeConcern).InsertOne(document));
    public void InsertBatch(IEnumerable<T> documents, MongoInsertOptions options)
    {
      var list = documents.ToList();
      if (list.Count == 0) return;
      var target = options.WriteConcern == null ? collection : collection.WithWriteConcern(options.WriteConcern);
      Write(() => target.InsertMany(list, new InsertManyOptions { IsOrdered = !options.Flags.HasFlag(InsertFlags.ContinueOnError) }));
    }

    /// <summary>Inserts a document whose id is still empty (the id is generated); otherwise replaces or inserts it by its id.</summary>
    public void Save(T document)
    {
      if (BsonSerializer.LookupSerializer<T>() is IBsonIdProvider ids && ids.GetDocumentId(document, out var id, out _, out var generator)
          && !(generator?.IsEmpty(id) ?? id == null))
        Write(() => collection.ReplaceOne(new BsonDocument("_id", document.ToBsonDocument()["_id"]), document, new ReplaceOptions { IsUpsert = true }));
      else
        Write(() => collection.InsertOne(document));
    }

    public void Update(IMongoQuery query, IMongoUpdate update) => Update(query, update, UpdateFlags.None, null);
    public void Update(IMongoQuery query, IMongoUpdate update, UpdateFlags flags) => Update(query, update, flags, null);
    public void Update(IMongoQuery query, IMongoUpdate update, UpdateFlags flags, WriteConcern writeConcern)
    {
      var target = writeConcern == null ? collection : collection.WithWriteConcern(writeConcern);
      var options = new UpdateOptions { IsUpsert = flags.HasFlag(UpdateFlags.Upsert) };
      if (flags.HasFlag(UpdateFlags.Multi)) target.UpdateMany(Filter(query), Doc(update), options);
      else target.UpdateOne(Filter(query), Doc(update), options);
    }

    public void Remove(IMongoQuery query) => collection.DeleteMany(Filter(query));

    /// <summary>An update of operators runs findAndModify with it; an Update.Replace document replaces the match.</summary>
    public void FindAndModify(FindAndModifyArgs args)
    {
      var update = Doc(args.Update);
      var returned = args.VersionReturned == FindAndModifyDocumentVersion.Modified ? ReturnDocument.After : ReturnDocument.Before;
      if (update.ElementCount > 0 && update.GetElement(0).Name.StartsWith('$'))
        Documents.FindOneAndUpdate(Filter(args.Query), update, new FindOneAndUpdateOptions<BsonDocument> { IsUpsert = args.Upsert, ReturnDocument = returned });
      else
        Documents.FindOneAndReplace(Filter(args.Query), update, new FindOneAndReplaceOptions<BsonDocument> { IsUpsert = args.Upsert, ReturnDocument = returned });
    }

    public MapReduceResult MapReduce(MapReduceArgs args)
    {
      var command = new BsonDocument
      {
        { "mapReduce", collection.CollectionNamespace.CollectionName },
        { "map", args.MapFunction },
        { "reduce", args.ReduceFunction },
        { "out", new BsonDocument("inline", 1) }
      };
      if (args.Query != null) command["query"] = Filter(args.Query);
      if (args.SortBy != null) command["sort"] = Doc(args.SortBy);
      return new MapReduceResult(collection.Database.RunCommand<BsonDocument>(command, collection.Settings.ReadPreference));
    }

    public IEnumerable<BsonDocument> Aggregate(AggregateArgs args) =>
      Documents.Aggregate(PipelineDefinition<BsonDocument, BsonDocument>.Create(args.Pipeline), new AggregateOptions { AllowDiskUse = args.AllowDiskUse }).ToList();

    public void CreateIndex(BsonDocument keys, IndexOptionsBuilder options) => collection.Indexes.CreateOne(new CreateIndexModel<T>(keys, options.Options));

    public BulkWriteOperation<T> InitializeUnorderedBulkOperation() => new(collection);

    /// <summary>MongoBase catches MongoDuplicateKeyException around inserts and saves: a duplicate key is reported as one.</summary>
    static void Write(Action write)
    {
      try { write(); }
      catch (MongoServerException e) when (e is MongoWriteException { WriteError.Category: ServerErrorCategory.DuplicateKey }
        || e is MongoBulkWriteException b && b.WriteErrors.Any(w => w.Category == ServerErrorCategory.DuplicateKey))
      {
        throw new MongoDuplicateKeyException(e.ConnectionId, e.Message, new WriteConcernResult(new BsonDocument("ok", 1)));
      }
    }
  }

  public class BulkWriteOperation<T>(IMongoCollection<T> collection)
  {
    readonly List<WriteModel<T>> requests = [];
    public Request Find(IMongoQuery query) => new(this, MongoLegacyExtensions.Filter(query));
    public void Execute() => collection.BulkWrite(requests, new BulkWriteOptions { IsOrdered = false });

    public class Request(BulkWriteOperation<T> bulk, BsonDocument filter)
    {
      public void Remove() => bulk.requests.Add(new DeleteManyModel<T>(filter));
    }
  }

  /// <summary>A query not yet run: each enumeration runs it with the sort, projection, skip and limit set.</summary>
  public class MongoCursor<T>(IMongoCollection<T> collection, BsonDocument filter) : IEnumerable<T>
  {
    readonly FindOptions<T, T> options = new();
    public MongoCursor<T> SetSortOrder(IMongoSortBy sortBy) { options.Sort = MongoLegacyExtensions.Doc(sortBy); return this; }
    public MongoCursor<T> SetFields(IMongoFields fields) { options.Projection = MongoLegacyExtensions.Doc(fields); return this; }
    public MongoCursor<T> SetLimit(int limit) { options.Limit = limit == 0 ? null : limit; return this; }
    public MongoCursor<T> SetSkip(int skip) { options.Skip = skip; return this; }
    public IEnumerator<T> GetEnumerator() => collection.FindSync(filter, options).ToEnumerable().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
