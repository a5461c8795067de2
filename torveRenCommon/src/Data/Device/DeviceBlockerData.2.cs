/*
 * Maps a MongoDB result keyed by device id. Its value repeats the device id and holds a list of
 * timestamped points, and each item gets a local-time view of its timestamp.
 */
namespace _torveRen.Common.Data.Device {
    using System;
    using System.Collections.Generic;
    using _torveRen.Common.Data.General;
    using _torveRen.Common.Utilities;
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization.Attributes;

    public class DeviceBlockerData {
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("value")]
        public DeviceBlockerValueData Value { get; set; }
    }

    public class DeviceBlockerValueData {
        [BsonElement("deviceId")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("items")]
        public List<DeviceBlockerItemData> Items { get; set; }
    }

    public class DeviceBlockerItemData {
        [BsonElement("datetime")]
        public DateTime DateTime { get; set; }
        [BsonIgnore]
        public DateTime LocalDateTime => DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonElement("point")]
        public PointData Point { get; set; }
    }
}
