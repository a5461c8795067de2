/*
 * Holds device reporting settings stored in MongoDB: a required UTC update timestamp plus optional
 * ignition-on and ignition-off intervals and a speed limit.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceConfig {
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    [BsonRequired]
    public DateTime LastDeviceConfigUpdate { get; set; }

    public int? IgOnReportInterval { get; set; }
    public int? IgOffReportInterval { get; set; }
    public int? MaxSpeed { get; set; }
}
