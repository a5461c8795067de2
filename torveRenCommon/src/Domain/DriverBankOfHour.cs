/*
 * Holds a driver's starting hour balance, stored in MongoDB as a double number of hours with a UTC
 * start time; the formatted and local values are computed on read and not stored.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class DriverBankOfHour
    {
        public Double StartValue { get; set; }

        [BsonIgnore]
        public String StartValueFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromHours(StartValue), false, false, false, false, false).PadLeft(6, '0');

        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind= DateTimeKind.Utc)]
        public DateTime StartTime { get; set; }

        [BsonIgnore]
        public DateTime LocalStartTime => DateTimeUtil.ToLocal(StartTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
