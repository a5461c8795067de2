/*
 * Holds a macro without device, point or driver data: its code, name, optional group and value,
 * alert flag and creation time.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMacroInput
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
    public long? Value { get; set; }

    [BsonIgnoreIfNull]
    public bool? IsFreeNumber { get; set; }

    [BsonIgnoreIfNull]
    public bool IsAlert { get; set; }

    /// <summary>
    /// CreationTime is read back with Kind UTC, and LocalCreationTime converts it to
    /// E_SOUTH_AMERICA_STANDARD_TIME on each read.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnore]
    public DateTime LocalCreationTime { get => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

}
