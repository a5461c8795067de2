/*
 * Links a driver to a device by index and button identifier; the driver id, index and button id
 * must be present when read from MongoDB.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceDriver
    {
        [BsonRequired]
        public string DriverId { get; set; }

        [BsonRequired]
        public int Index { get; set; }

        [BsonRequired]
        public string ButtonId { get; set; }

        [BsonIgnoreIfNull]
        public string DriverName { get; set; }
    }
}
