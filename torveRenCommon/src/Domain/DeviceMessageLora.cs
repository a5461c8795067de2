/*
 * Holds the LoRa gateway and device identifiers and signal data of a message; every field is
 * optional and omitted from the stored document when null.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageLora
{
    [BsonIgnoreIfNull]
    public long? GatewayId { get; set; }
    [BsonIgnoreIfNull]
    public double? GatewayLat { get; set; }
    [BsonIgnoreIfNull]
    public double? GatewayLon { get; set; }
    [BsonIgnoreIfNull]
    public long? LoraId { get; set; }
    [BsonIgnoreIfNull]
    public long? LoraWanEui { get; set; }
    [BsonIgnoreIfNull]
    public int? Rssi { get; set; }
}
