/*
 * Stores the MaxIO identity of a device in MongoDB: the device id, a profile number, a numeric
 * version and a date kept as UTC.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMaxIo {
    /// <summary>
    /// The id and profile are unsigned 64-bit values.
    /// </summary>
    [BsonIgnoreIfNull]
    public ulong DeviceId { get; set; }

    [BsonIgnoreIfNull]
    public ulong MaxIoProfile { get; set; }

    /// <summary>
    ///     REG20=Version: 2024.11.29.MaxIO; REG70=Phase 2.0
    /// </summary>
    [BsonIgnoreIfNull]
    public double MaxIoVersion { get; set; }

    /// <summary>
    ///     2024.11.29
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime MaxIoDate { get; set; }
}
