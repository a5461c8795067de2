/*
 * Maps MongoDB documents laid out as an _id plus a value subdocument. The value holds a device id
 * and a list of timestamped points, and each point exposes a local-time view of its stored
 * DateTime.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using _torveRen.Common.Utilities;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device
{
    public class DeviceBlockerData
    {
        /// <summary>
        /// The outer _id is bound to a device id. The value subdocument carries its own deviceId,
        /// and nothing here checks that the two match.
        /// </summary>
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("value")]
        public DeviceBlockerValueData Value { get; set; }
    }

    public class DeviceBlockerValueData
    {
        [BsonElement("deviceId")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("items")]
        public List<DeviceBlockerItemData> Items { get; set; }
    }

    public class DeviceBlockerItemData
    {
        [BsonElement("datetime")]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Not stored. It is converted to the South America Standard Time zone on each read.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime { get { return DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }

        [BsonElement("point")]
        public PointData Point { get; set; }
    }
}
