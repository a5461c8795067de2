/*
 * Holds bill details as a BSON document in which every stored field is optional and omitted when
 * null. The identifiers are plain strings rather than ObjectIds. LocalCreationTime derives a
 * display time from the UTC creation time.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class UserBillInformation
    {
        [BsonIgnoreIfNull]
        public string ID { get; set; }
        [BsonIgnoreIfNull]
        public string Description { get; set; }
        [BsonIgnoreIfNull]
        public string Status { get; set; }
        [BsonIgnoreIfNull]
        public string UserId { get; set; }
        [BsonIgnoreIfNull]
        public string UserName { get; set; }
        [BsonIgnoreIfNull]
        public string BillType { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CreationTime { get; set; }
        /// <summary>
        /// Returns null when CreationTime is null. Otherwise it converts the UTC value with
        /// DateTimeUtil.ToLocal to the E_SOUTH_AMERICA_STANDARD_TIME zone. The result is never
        /// persisted.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCreationTime => CreationTime == null ? null : DateTimeUtil.ToLocal(CreationTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
