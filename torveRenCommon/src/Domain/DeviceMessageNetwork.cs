/*
 * Describes a message's network link: online state and source network are required, while GSM and
 * LoRa details are optional and omitted from storage when null.
 */
using static _torveRen.Common.Enumerator.Telemetry;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageNetwork
{
    [BsonRequired]
    public bool Online { get; set; }
    [BsonRequired]
    public _torveRen.Common.Enumerator.Telemetry.Network Source { get; set; }
    [BsonIgnoreIfNull]
    public DeviceMessageGsm? Gsm { get; set; }
    [BsonIgnoreIfNull]
    public DeviceMessageLora? Lora { get; set; }
}
