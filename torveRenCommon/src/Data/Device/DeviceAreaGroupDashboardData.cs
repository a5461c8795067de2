/*
 * Maps grouped MongoDB results. The _id field carries a year, month and day key, and "areas" lists
 * entries for that day, each with a device id, an area type id, and two integer times for time
 * inside and travel.
 */
namespace _torveRen.Common.Data.Device {
    using System.Collections.Generic;
    using MongoDB.Bson.Serialization.Attributes;

    public class DeviceAreaGroupDashboardData {
        [BsonElement("_id")]
        public KeyData Key { get; set; }

        [BsonElement("areas")]
        public List<AreaData> Areas { get; set; }
    }

    public class KeyData {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }

    public class AreaData {
        public MongoDB.Bson.ObjectId DeviceId { get; set; }
        public MongoDB.Bson.ObjectId AreaTypeId { get; set; }

        public int TimeIn { get; set; }
        public int TravelTime { get; set; }
    }
}
