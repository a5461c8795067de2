// Small replacement of the legacy MongoDB C# driver API (the mongocsharpdriver package is not served),
// written for this project from its callers: only the builders they call. Each builds a BSON document
// that the collection calls of MongoDB.Driver 3.x take as filter, update, projection, sort or index keys.
using MongoDB.Bson;
using MongoDB.Bson.IO;
using System.Linq.Expressions;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver
{
  public interface IMongoQuery
  {
    /// <summary>Shell-mode JSON (dates as ISODate(...)), which MongoBase reads to route by date.</summary>
    string ToJson();
  }
  public interface IMongoUpdate { }
  public interface IMongoFields { }
  public interface IMongoSortBy { }

  public class QueryDocument : IMongoQuery, System.Collections.IEnumerable
  {
    internal BsonDocument Document { get; } = new();
    public QueryDocument() { }
    public QueryDocument(string name, BsonValue value) => Document.Add(name, value);
    public void Add(string name, BsonValue value) => Document.Add(name, value);
    public string ToJson() => Document.ToJson(new JsonWriterSettings { OutputMode = JsonOutputMode.Shell });
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Document.GetEnumerator();
  }

  [Flags] public enum UpdateFlags { None = 0, Upsert = 1, Multi = 2 }
}

namespace MongoDB.Driver.Builders
{
  public static class Query
  {
    public static IMongoQuery Empty => new QueryDocument();
    public static IMongoQuery EQ(string name, BsonValue value) => new QueryDocument(name, value ?? BsonNull.Value);
    public static IMongoQuery NE(string name, BsonValue value) => Op(name, "$ne", value);
    public static IMongoQuery GT(string name, BsonValue value) => Op(name, "$gt", value);
    public static IMongoQuery GTE(string name, BsonValue value) => Op(name, "$gte", value);
    public static IMongoQuery LT(string name, BsonValue value) => Op(name, "$lt", value);
    public static IMongoQuery LTE(string name, BsonValue value) => Op(name, "$lte", value);
    public static IMongoQuery In(string name, IEnumerable<BsonValue> values) => Op(name, "$in", new BsonArray(values));
    public static IMongoQuery Exists(string name) => Op(name, "$exists", true);
    public static IMongoQuery NotExists(string name) => Op(name, "$exists", false);
    public static IMongoQuery Matches(string name, BsonRegularExpression regex) => new QueryDocument(name, regex);
    public static IMongoQuery Size(string name, int size) => Op(name, "$size", size);
    // An array holds more than n items when its item at index n exists.
    public static IMongoQuery SizeGreaterThan(string name, int size) => Exists(name + "." + size);
    public static IMongoQuery ElemMatch(string name, IMongoQuery query) => Op(name, "$elemMatch", MongoLegacyExtensions.Doc(query));
    public static IMongoQuery Where(BsonJavaScript javascript) => new QueryDocument("$where", javascript);
    public static IMongoQuery WithinCircle(string name, double centerX, double centerY, double radius, bool spherical) =>
      Op(name, "$geoWithin", new BsonDocument(spherical ? "$centerSphere" : "$center", new BsonArray { new BsonArray { centerX, centerY }, radius }));
    public static IMongoQuery And(params IMongoQuery[] queries) => Join("$and", queries);
    public static IMongoQuery And(IEnumerable<IMongoQuery> queries) => Join("$and", queries);
    public static IMongoQuery Or(params IMongoQuery[] queries) => Join("$or", queries);
    public static IMongoQuery Or(IEnumerable<IMongoQuery> queries) => Join("$or", queries);

    static IMongoQuery Op(string name, string op, BsonValue value) => new QueryDocument(name, new BsonDocument(op, value ?? BsonNull.Value));
    static IMongoQuery Join(string op, IEnumerable<IMongoQuery> queries)
    {
      var list = queries.Where(q => q != null).ToList();
      return list.Count == 1 ? list[0] : list.Count == 0 ? new QueryDocument() : new QueryDocument(op, new BsonArray(list.Select(MongoLegacyExtensions.Doc)));
    }
  }

  /// <summary>An update document: operators ($set, $inc, $pull) or, from Update.Replace, a whole replacement.</summary>
  public class UpdateBuilder : IMongoUpdate
  {
    internal BsonDocument Document { get; } = new();
    public UpdateBuilder Set(string name, BsonValue value) => Op("$set", name, value ?? BsonNull.Value);
    public UpdateBuilder SetWrapped<TValue>(string name, TValue value) => Op("$set", name, Serialize(value));
    public UpdateBuilder Inc(string name, int value) => Op("$inc", name, value);
    public UpdateBuilder Pull(string name, IMongoQuery query) => Op("$pull", name, MongoLegacyExtensions.Doc(query));

    internal UpdateBuilder Op(string op, string name, BsonValue value)
    {
      if (!Document.Contains(op)) Document.Add(op, new BsonDocument());
      Document[op].AsBsonDocument.Set(name, value);
      return this;
    }

    internal static BsonValue Serialize<TValue>(TValue value)
    {
      var holder = new BsonDocument();
      using (var writer = new BsonDocumentWriter(holder))
      {
        writer.WriteStartDocument();
        writer.WriteName("v");
        BsonSerializer.Serialize(writer, value);
        writer.WriteEndDocument();
      }
      return holder["v"];
    }
  }

  public static class Update
  {
    public static UpdateBuilder Set(string name, BsonValue value) => new UpdateBuilder().Set(name, value);
    public static UpdateBuilder SetWrapped<TValue>(string name, TValue value) => new UpdateBuilder().SetWrapped(name, value);
    public static UpdateBuilder Inc(string name, int value) => new UpdateBuilder().Inc(name, value);
    public static UpdateBuilder Pull(string name, IMongoQuery query) => new UpdateBuilder().Pull(name, query);
    public static IMongoUpdate Replace<TDocument>(TDocument document)
    {
      var replacement = new UpdateBuilder();
      replacement.Document.AddRange(UpdateBuilder.Serialize(document).AsBsonDocument);
      return replacement;
    }
    public static UpdateBuilder Combine(params IMongoUpdate[] updates) => Combine((IEnumerable<IMongoUpdate>)updates);
    public static UpdateBuilder Combine(IEnumerable<IMongoUpdate> updates)
    {
      var combined = new UpdateBuilder();
      foreach (var update in updates)
        foreach (var op in MongoLegacyExtensions.Doc(update))
          foreach (var field in op.Value.AsBsonDocument)
            combined.Op(op.Name, field.Name, field.Value);
      return combined;
    }
  }

  public class FieldsBuilder : IMongoFields
  {
    internal BsonDocument Document { get; } = new();
    public FieldsBuilder Include(params string[] names) => Add(names, 1);
    public FieldsBuilder Exclude(params string[] names) => Add(names, 0);
    FieldsBuilder Add(string[] names, int value)
    {
      foreach (var name in names) Document.Set(name, value);
      return this;
    }
  }

  public static class Fields
  {
    public static FieldsBuilder Include(params string[] names) => new FieldsBuilder().Include(names);
    public static FieldsBuilder Exclude(params string[] names) => new FieldsBuilder().Exclude(names);
  }

  public class SortByBuilder : IMongoSortBy
  {
    internal BsonDocument Document { get; } = new();
    public SortByBuilder Ascending(params string[] names) => Add(names, 1);
    public SortByBuilder Descending(params string[] names) => Add(names, -1);
    SortByBuilder Add(string[] names, int direction)
    {
      foreach (var name in names) Document.Set(name, direction);
      return this;
    }
  }

  public static class SortBy
  {
    public static SortByBuilder Ascending(params string[] names) => new SortByBuilder().Ascending(names);
    public static SortByBuilder Descending(params string[] names) => new SortByBuilder().Descending(names);
  }

  /// <summary>Sorts on a member of TDocument, named as TDocument's class map stores it.</summary>
  public static class SortBy<TDocument>
  {
    public static SortByBuilder Descending(Expression<Func<TDocument, object>> member)
    {
      var field = new ExpressionFieldDefinition<TDocument>(member).Render(new RenderArgs<TDocument>(BsonSerializer.LookupSerializer<TDocument>(), BsonSerializer.SerializerRegistry));
      return new SortByBuilder().Descending(field.FieldName);
    }
  }

  public static class IndexKeys
  {
    public static BsonDocument Ascending(params string[] names) => new(names.Select(n => new BsonElement(n, 1)));
    public static BsonDocument Descending(params string[] names) => new(names.Select(n => new BsonElement(n, -1)));
  }

  public class IndexOptionsBuilder
  {
    internal readonly CreateIndexOptions Options = new();
    public IndexOptionsBuilder SetName(string name) { Options.Name = name; return this; }
    public IndexOptionsBuilder SetUnique(bool value) { Options.Unique = value; return this; }
    public IndexOptionsBuilder SetBackground(bool value) { Options.Background = value; return this; }
    public IndexOptionsBuilder SetTimeToLive(TimeSpan value) { Options.ExpireAfter = value; return this; }
    /// <summary>Servers since 3.0 no longer drop duplicates while building an index; nothing is sent.</summary>
    public IndexOptionsBuilder SetDropDups(bool value) => this;
  }

  public static class IndexOptions
  {
    public static IndexOptionsBuilder SetName(string name) => new IndexOptionsBuilder().SetName(name);
  }
}
