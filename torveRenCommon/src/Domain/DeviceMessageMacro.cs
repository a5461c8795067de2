/*
 * Records one macro event from a device, with its code, name, alert flag and optional group,
 * stored in MongoDB.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageMacro
{
    [BsonIgnoreIfNull]
    public ObjectId? GroupId { get; set; }
    [BsonIgnoreIfNull]
    public string? GroupName { get; set; }
    [BsonRequired]
    public int Code { get; set; }
    [BsonRequired]
    public string Name { get; set; }
    [BsonIgnoreIfNull]
    public bool IsAlert { get; set; }
    /// <summary>
    /// Read back as UTC; LocalCreationTime converts it to South America standard time on each
    /// access and is never stored.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }
    [BsonIgnore]
    public DateTime LocalCreationTime => this.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
}
