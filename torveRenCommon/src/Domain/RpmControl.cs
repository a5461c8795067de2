/*
 * Sets an RPM ceiling for one device group; both fields are non-nullable, so they are always
 * written.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class RpmControl
    {
        [BsonIgnoreIfNull]
        public ObjectId DeviceGroupId { get; set; }

        [BsonIgnoreIfNull]
        public int MaxRpm { get; set; }
    }
}
