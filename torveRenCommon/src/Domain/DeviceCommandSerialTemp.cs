/*
 * Embeds a whole DeviceCommandSerial as a subdocument under DeviceId, with its own ObjectId apart
 * from the embedded command's.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceCommandSerialTemp
    {
        [BsonId]
        public ObjectId ID { get; set; }
        [BsonRequired]
        public string DeviceId { get; set; }
        [BsonRequired]
        public DeviceCommandSerial DeviceCommandSerial { get; set; }
    }
}
