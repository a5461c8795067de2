/*
 * Stores a serial command's text for one device, keyed by both DeviceId and SerialNumber, with its
 * EnumCommandStatus. Every field is required when the document is read back.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceCommandSerial
    {
        [BsonId]
        public ObjectId ID { get; set; }
        [BsonRequired]
        public string DeviceId { get; set; }
        [BsonRequired]
        public string SerialNumber { get; set; }
        [BsonRequired]
        public string Command { get; set; }
        [BsonRequired]
        public EnumCommandStatus Status { get; set; }
    }
}
