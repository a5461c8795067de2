/*
 * Maps a message template to MongoDB with its title, body, creator and creation time. The kind is
 * stored as a plain int and is cast back to EnumMessageSystemType only for its display name.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class MessageType
{
    [BsonRequired]
    public string Title { get; set; }

    [BsonRequired]
    public string Message { get; set; }

    [BsonId] public ObjectId ID { get; set; }

    [BsonIgnore] public string ID_String => ID.ToString();

    [BsonRequired] public ObjectId ID_Creator { get; set; }

    /// <summary>
    /// Starts at the int of the enum's default value, so a new template without an explicit kind
    /// stores that value.
    /// </summary>
    [BsonRequired]
    public int Type { get; set; } = default(EnumMessageSystemType).ToInt();

    [BsonIgnore] public string TypeName => EnumHelper<EnumMessageSystemType>.ToString((EnumMessageSystemType)Type);

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnore]
    public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime);
}
