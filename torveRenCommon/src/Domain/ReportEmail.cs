/*
 * MongoDB record linking a user id to one e-mail address, keyed by its own ObjectId.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class ReportEmail
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonRequired]
    public ObjectId UserId { get; set; }
    
    [BsonRequired]
    public string Email { get; set; }
}
