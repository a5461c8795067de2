/*
 * A named document category owned by a user, stored in MongoDB with a UTC creation time. UserId,
 * Name and CreationTime must be present when it is deserialized. The creator and updater fields
 * are left out of the stored document while they are null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DocumentType
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonRequired]
    public ObjectId UserId { get; set; }
    
    [BsonIgnoreIfNull]
    public ObjectId? CreatorId { get; set; }

    [BsonRequired]
    public string Name { get; set; } = null!;

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }
    
    [BsonIgnoreIfNull]
    public string? UpdateUserID { get; set; }
        
    [BsonIgnoreIfNull]
    public string? UpdateUserName { get; set; }
}
