/*
 * Records one feedback submission with comment, image data, page URL and browser, and keeps the
 * time in UTC.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class Feedback
    {
        [BsonId]
        public ObjectId ID { get; set; }
        /// <summary>
        /// Computed from ID on each read and not stored.
        /// </summary>
        [BsonIgnore]
        public string ID_String { get => ID.ToString(); }
        public ObjectId? ID_User { get; set; }
        [BsonRequired]
        public string Comment { get; set; }
        [BsonRequired]
        public string ImageData { get; set; }
        [BsonRequired]
        public string Url { get; set; }
        [BsonRequired]
        public string Browser { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Converted on each read from the stored UTC time to the South America Standard Time zone
        /// through DateTimeUtil; not persisted.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime { get => Common.Utilities.DateTimeUtil.ToLocal(CreationTime, Common.Utilities.EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } 
    }
}
