/*
 * Maps a per-area statistics record read from MongoDB: the area id, type and name, a visit count,
 * and the total seconds spent inside. A display string is derived from those seconds.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Data.Device
{
    public class DeviceAreaStatisticData
    {
        [BsonElement("_id")]
        public ObjectId AreaId { get; set; }

        [BsonElement("areaTypeId")]
        public ObjectId AreaTypeId { get; set; }

        [BsonElement("name")]
        public string AreaName { get; set; }

        [BsonElement("numberOfVisits")]
        public int NumberOfVisits { get; set; }

        /// <summary>
        /// AllowTruncation lets a stored fractional number be truncated into this int instead of
        /// failing. An absent field stays null.
        /// </summary>
        [BsonElement("totalTimeIn")]
        [BsonRepresentation(BsonType.Int32, AllowTruncation = true)]
        public int? TotalTimeIn { get; set; }

        /// <summary>
        /// Not stored. The value is read as seconds, and a null total is formatted as zero seconds.
        /// </summary>
        [BsonIgnore]
        public string TotalTimeInFormatted { get { return DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds((double)TotalTimeIn.GetValueOrDefault()), false, true, false, false, false); } }
    }
}
