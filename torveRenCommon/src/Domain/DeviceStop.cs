/*
 * Describes one stop of a tracked device as a MongoDB document. Durations are persisted as plain
 * seconds and the position as PointData. The formatted durations, LocalStopTime and DeviceName
 * carry BsonIgnore, so they are never stored: the first two are computed on each read and
 * DeviceName is filled in memory.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class DeviceStop
    {
        #region Public Properties

        [BsonIgnoreIfNull]
        public ObjectId? DeviceGpsId { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? DriverId { get; set; }

        public PointData Point { get; set; }

        public string Address { get; set; }

        public string AreaName { get; set; }

        /// <summary>
        /// Seconds, so 90 means a minute and a half; the Formatted properties below turn it into
        /// text through TimeSpan.FromSeconds.
        /// </summary>
        [Description("IN SECONDS")]
        public double TotalTime { get; set; }

        /// <summary>
        /// TimeSpan.FromSeconds throws for NaN or for values beyond the TimeSpan range, so reading
        /// this getter fails on such a stored value.
        /// </summary>
        [BsonIgnore]
        public string TotalTimeFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTime), false, true, false, false, false);

        [Description("IN SECONDS")]
        public double IdlingTime { get; set; }

        [Description("IN SECONDS")]
        [BsonIgnoreIfNull]
        public double EngineRunning { get; set; }

        [Description("IN SECONDS")]
        [BsonIgnoreIfNull]
        public double IgnitionOn { get; set; }

        [BsonIgnore]
        public string IdlingTimeFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(IdlingTime), false, true, false, false, false);

        [BsonIgnore]
        public string EngineRunningFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(EngineRunning), false, true, false, false, false);

        [BsonIgnore]
        public string IgnitionOnFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(IgnitionOn), false, true, false, false, false);

        /// <summary>
        /// Stored as UTC; LocalStopTime converts it on every read to the fixed
        /// EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME, whatever the stop's Point is.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime StopTime { get; set; }

        [BsonIgnore]
        public DateTime LocalStopTime => DateTimeUtil.ToLocal(StopTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public string DeviceName { get; set; }

        #endregion
    }
}
