/*
 * Stores one received tracer record: Imei, a UTC device time, an optional decoded package and
 * optional raw bytes. Read-only views pass times through ToLocal with the given zone and render
 * the bytes as hex.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class BelbeVikTracerLog
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ulong Imei { get; set; }
    
    [BsonIgnore] 
    public DateTime LocalInsertionTime => Id.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime DateTime { get; set; }
    
    [BsonIgnore]
    public DateTime LocalDateTime => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonIgnoreIfNull] public BelbeVikPackage? Package { get; set; }
    
    [BsonIgnoreIfNull] public List<byte>? Raw { get; set; }
    
    /// <summary>
    /// Unlike BelbeVikFlowLog, a null Raw yields null rather than an empty string.
    /// </summary>
    [BsonIgnore] public string? RawFormatted => Raw is null ? null : BitConverter.ToString(Raw.ToArray()).Replace("-", " ");

    [BsonIgnore] public DateTime CreationTime => Id.CreationTime;

    [BsonIgnore]
    public DateTime LocalCreationTime =>
        Id.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
}
