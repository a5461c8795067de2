/*
 * Maps one record of transparent device data, tied to a device by DeviceId, to a MongoDB document.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceTransparentData
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        [BsonRequired]
        public string Data { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Not stored; computed on each read by converting the UTC CreationTime through
        /// DateTimeUtil.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, Utilities.EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
