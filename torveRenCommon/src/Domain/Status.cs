/*
 * Stores a typed snapshot of communication statistics as a MongoDB document. It holds a list of
 * StatusInfo entries, and each entry has a name, a total count, a last communication time and
 * percentages for lost communication and for registration within one, two, four or eight hours, or
 * more than eight. Both Local* properties convert a UTC time to South America standard time
 * through DateTimeUtil.ToLocal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class Status
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        public EnumStatusType Type { get; set; }
        
        [BsonIgnoreIfNull]
        public List<StatusInfo> List { get; set; }

        /// <summary>
        /// Computed from CreationTime on every read and has no setter, so a loaded document can
        /// never assign it.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }

    public class StatusInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// Every value marked "In Percentage" is a percentage, while Total is the only plain count
        /// in the entry.
        /// </summary>
        [Description("In Percentage")]
        public double LostCommunication { get; set; }
        [Description("In Percentage")]
        public double RegisteredWithinOneHour { get; set; }
        [Description("In Percentage")]
        public double RegisteredWithinTwoHour { get; set; }
        [Description("In Percentage")]
        public double RegisteredWithinFourHour { get; set; }
        [Description("In Percentage")]
        public double RegisteredWithinEightHour { get; set; }
        [Description("In Percentage")]
        public double RegisteredMoreEightHour { get; set; }
        public int Total { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime LastCommunication { get; set; }
        
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime LocalLastCommunication => DateTimeUtil.ToLocal(LastCommunication, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
