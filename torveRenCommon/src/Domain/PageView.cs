/*
 * Records one page request as a MongoDB document: who made it (the user, an optional simulating
 * user and an email), where it came from (Ip and UserAgent), which Area, Controller and Action it
 * hit, and when it started and ended. Times are stored as UTC, and ignored Local* properties
 * convert them to South America Standard Time.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class PageView
    {
        [BsonId]
        public ObjectId ID { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? ID_User { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? SimulationUserId { get; set; }
        [BsonIgnoreIfNull]
        public string Email { get; set; }
        [BsonRequired]
        public long Code { get; set; }
        [BsonRequired]
        public string Ip { get; set; }
        [BsonRequired]
        public string Area { get; set; }
        [BsonRequired]
        public string Controller { get; set; }
        [BsonRequired]
        public string Action { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Computed on each read and never persisted; the ToLocal extension from Utilities does the
        /// conversion.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalStartTime { get { return StartTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Returns null while EndTime is unset; otherwise it returns EndTime converted the same way
        /// as LocalStartTime.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalEndTime { get { if (EndTime == null) return null; return ((DateTime)EndTime).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        [BsonIgnoreIfNull]
        public int ElapsedTime { get; set; }
        [BsonIgnoreIfNull]
        public string UserAgent { get; set; }
        [BsonIgnoreIfNull]
        public string Context { get; set; }
        [BsonIgnoreIfNull]
        public string BranchId { get; set; }
        [BsonIgnoreIfNull]
        public string BranchName { get; set; }

    }
}
