/*
 * Holds the device's own identity, temperature, battery and input voltage readings, each written
 * to MongoDB only when it has a value.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageInfo
{
    [BsonIgnoreIfNull]
    public long? Imei { get; set; }
    [BsonIgnoreIfNull]
    public float? DeviceTemperature { get; set; }
    [BsonIgnoreIfNull]
    public float? DeviceBattery { get; set; }
    [BsonIgnoreIfNull]
    public int? DeviceBatteryPercent { get; set; }
    [BsonIgnoreIfNull]
    public float? DeviceInputVoltage { get; set; }
}
