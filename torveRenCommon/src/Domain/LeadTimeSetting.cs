/*
 * Lead-time configuration: allowed area types, distance and volume limits, origin and destination
 * areas, and tolerances. Two values are computed and not stored: a default-filled offset and a
 * time per unit of volume.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class LeadTimeSetting
    {
        [BsonIgnoreIfNull]
        public List<string> AllowedAreasType { get; set; }

        [Description("in meters")]
        [BsonIgnoreIfNull]
        public int MaxOffset { get; set; }

        /// <summary>
        /// Zero counts as unset and is replaced by 1000. For example, 0 gives 1000 and 250 gives
        /// 250.
        /// </summary>
        [BsonIgnore]
        public int MaxOffsetValueFormatted => MaxOffset == 0 ? 1000 : MaxOffset;

        [Description("in kilometers")]
        [BsonIgnoreIfNull]
        public int? KmToFinishRouteAndNotify { get; set; }

        [Description("in meters")]
        [BsonIgnoreIfNull]
        public int DistanceToMakeCluster { get; set; }

        [Description("in m³")]
        [BsonIgnoreIfNull]
        public int Volume { get; set; }

        [Description("in minutes")]
        [BsonIgnoreIfNull]
        public int Time { get; set; }

        /// <summary>
        /// Time is turned into seconds and divided by Volume. With Time 30 and Volume 10 the result
        /// is 1800 / 10 = 180. If either value is zero the result is 0, which avoids dividing by
        /// zero.
        /// </summary>
        [Description("in seconds")]
        [BsonIgnore]
        public double AverageVolumeByTime => Volume != 0 && Time != 0 ? (double)(Time * 60) / (double)Volume : 0;

        [BsonIgnoreIfNull]
        public LeadTimeArea Origin { get; set; }

        [BsonIgnoreIfNull]
        public LeadTimeArea Destiny { get; set; }

        [BsonIgnoreIfNull]
        public bool? OnlyEndLeadTimeAfterArrivalTime { get; set; }

        [Description("in minutes")]
        [BsonIgnoreIfNull]
        public int? ToleranceForSendingEmail { get; set; }

        [Description("in meters")]
        [BsonIgnoreIfNull]
        [Obsolete]
        public int ImportAreaRadius { get; set; }
    }
}
