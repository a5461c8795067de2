/*
 * LogRequest stores one logged request: its URL, an optional body and visitor id, the elapsed time
 * and a UTC creation time. For display it exposes that time converted to a fixed time zone.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class LogRequest
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? VisitorId { get; set; }
        [BsonRequired]
        public string Url { get; set; }
        [BsonIgnoreIfNull]
        public string? Body { get; set; }

        [BsonRequired]
        public long ElapsedTime { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Converted on every read from the stored UTC value through DateTimeUtil, and the result
        /// is never stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime =>
            DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
