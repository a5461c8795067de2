/*
 * Maps grouped MongoDB results for an area dashboard. Each document's _id holds a year, month and
 * day key, and its areas array lists time values for each device and area type.
 */
using Google.Apis.Util;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceAreaGroupDashboardData
    {
        /// <summary>
        /// Binds the _id, which must be a subdocument with Year, Month and Day fields to
        /// deserialize into KeyData.
        /// </summary>
        [BsonElement("_id")]
        public KeyData Key { get; set; }
        [BsonElement("areas")]
        public List<AreaData> Areas { get; set; }
    }

    public class KeyData
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }

    public class AreaData
    {
        public ObjectId DeviceId { get; set; }
        public ObjectId AreaTypeId { get; set; }
        public int TimeIn { get; set; }
        public int TravelTime { get; set; }
    }
}
