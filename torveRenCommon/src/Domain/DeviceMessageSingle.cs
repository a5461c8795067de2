/*
 * Extends DeviceMessage with an optional link to its source message, an area-type status and a
 * free-text observation. Each is omitted from storage when null.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    [BsonIgnoreExtraElements]
    public class DeviceMessageSingle : DeviceMessage
    {
        [BsonIgnoreIfNull]
        public ObjectId? DeviceMessageId { get; set; }

        [BsonIgnoreIfNull]
        public DeviceAreaTypeStatus AreaTypeStatus { get; set; }

        [BsonIgnoreIfNull]
        public string Observation { get; set; }
    }
}
