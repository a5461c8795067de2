/*
 * Links an email address to a restriction type, with optional user IDs and notification text.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

public class EmailRestriction
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonIgnoreIfNull]
    public List<ObjectId> UsersId { get; set; }
    
    [BsonRequired]
    public string Email { get; set; }

    /// <summary>
    /// Stored as its Int32 value, so renaming enum members leaves saved data intact but renumbering
    /// them changes what old documents mean.
    /// </summary>
    [BsonRequired]
    [BsonRepresentation(BsonType.Int32)]
    public EnumEmailRestrictionType Type { get; set; }

    [BsonIgnoreIfNull]
    public string Notification { get; set; } 
}
