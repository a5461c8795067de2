/*
 * Shape of a change-log entry that names the affected document, collection and operation, with the
 * update details typed as Expense.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class GenericLogDto
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId _id { get; set; }
    [BsonIgnoreIfNull]
    public DocumentKey documentKey { get; set; }
    [BsonIgnoreIfNull]
    public string date { get; set; }
    [BsonIgnoreIfNull]
    public string operationType { get; set; }
    [BsonIgnoreIfNull]
    public string collectionName { get; set; }
    /// <summary>
    /// Because the update payload is typed as Expense, the changed fields are read into an Expense
    /// instance.
    /// </summary>
    [BsonIgnoreIfNull]
    public UpdateDescription<Expense> updateDescription { get; set; }
}

public class DocumentKey
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId _id { get; set; }
}

/// <summary>
/// UpdatedFields holds a partial T, so members absent from the update keep their default values
/// after deserialization.
/// </summary>
public class UpdateDescription<T>
{
    public string[] RemovedFields { get; set; }
    public string[] TruncatedArrays { get; set; }
    public T UpdatedFields { get; set; }
}
