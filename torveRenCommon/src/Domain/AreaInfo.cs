/*
 * Describes an area as a MongoDB-mapped record: display color and radius, a time limit in minutes,
 * per-device-group speed and RPM limits, farm data, a priority and nullable flags that mark the
 * area's role.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class AreaInfo
    {
        /// <summary>
        /// When a stored document has no Color element, deserialization fills in the default given
        /// here instead of leaving it null.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDefaultValue("#e74c3c")]
        public string Color { get; set; }

        [BsonIgnoreIfNull]
        public int? Radius { get; set; }

        /// <summary>
        /// In minutes
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Time in minutes")]
        public int? MaxTimeIn { get; set; }

        /// <summary>
        /// Each entry pairs a device group with its own limit, so one area can hold different
        /// limits for different groups.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<SpeedControl>? SpeedControl { get; set; }

        [BsonIgnoreIfNull]
        public List<RpmControl>? RpmControl { get; set; }

        /// <summary>
        /// Size is a non-nullable double, so the null check never omits it and a 0 is still
        /// written; Priority below is handled the same way.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Norvelix: Size of farm area")]
        public double Size { get; set; }

        [BsonIgnoreIfNull]
        public GeoFarm Farm { get; set; }

        [BsonIgnoreIfNull]
        public int Priority { get; set; }

        [BsonIgnoreIfNull]
        [Description("If it´s lineString we should render as line in google maps.")]
        public bool? IsLineString { get; set; }

        [BsonIgnoreIfNull]
        [Description("Norvelix: Determine worked area. Used to calculate time elapsed between areas, and to compute work time.")]
        public bool? IsControlArea { get; set; }

        [BsonIgnoreIfNull]
        [Description("Norvelix: Determine worked area. Used to calculate time elapsed between areas, and to compute work time.")]
        public bool? IsWorkedArea { get; set; }

        [BsonIgnoreIfNull]
        [Description("Norvelix: Determine distribution area.")]
        public bool? IsDistributionArea { get; set; }
    }
}
