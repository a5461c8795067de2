/*
 * Holds a device's last known IP address and port, keyed by serial number, with a UTC update time;
 * all fields but the id are required when read.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceEndpoint
    { 
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public long SerialNumber { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime LastUpdate { get; set; }



        [BsonRequired]
        public string Ip { get; set; }

        [BsonRequired]
        public int Port { get; set; }
    }
}
