/*
 * LeadTimeRoute holds a computed route: reordered points, step locations, legs, and totals for
 * volume, value, weight, distance and duration. Each stored number has a BsonIgnore companion that
 * formats it for display. Formatted text therefore never reaches the database.
 */
using _torveRen.Common.Data.General;
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class LeadTimeRoute
    {

        [BsonIgnoreIfNull]
        public List<PointDataNew>? ReorderedPoints { get; set; }

        [BsonIgnoreIfNull]
        public List<GoogleAddressGeometryLocation>? Steps { get; set; }

        [BsonIgnoreIfNull]
        public double TotalVolume { get; set; }

        /// <summary>
        /// Uses invariant culture, so the decimal separator is always a dot. A zero or negative
        /// total gives an empty string.
        /// </summary>
        [BsonIgnore]
        public string TotalVolumeFormatted =>
            TotalVolume > 0
                ? $"{TotalVolume.ToString(CultureInfo.InvariantCulture)}"
                : string.Empty;



        [BsonIgnoreIfNull]
        public double TotalValue { get; set; }

        /// <summary>
        /// C2 follows the current thread culture, so the currency symbol and separators depend on
        /// the running process. A zero or negative total gives an empty string.
        /// </summary>
        [BsonIgnore]
        public string TotalValueFormatted =>
            TotalValue > 0
                ? $"{TotalValue.ToString("C2")}"
                : string.Empty;

        [BsonIgnoreIfNull]
        public double TotalWeight { get; set; }

        [BsonIgnore]
        public string TotalWeightFormatted =>
            TotalWeight > 0
                ? $"{TotalWeight.ToString(CultureInfo.InvariantCulture)}"
                : string.Empty;

        [BsonIgnoreIfNull]
        public int Distance { get; set; }

        /// <summary>
        /// Divides by 1000, rounds to one decimal with the default to-even midpoint rule and prints
        /// invariantly. For example, 12345 gives "12.3", and 0 gives "0" rather than an empty
        /// string.
        /// </summary>
        [BsonIgnore]
        public string? DistanceFormatted => Math.Round(Distance / 1000f, 1).ToString(CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        public int Duration { get; set; }

        /// <summary>
        /// Duration is read as seconds, so 3700 becomes a TimeSpan of 1 h 1 min 40 s before
        /// DateTimeUtil formats it.
        /// </summary>
        [BsonIgnore]
        public string? DurationFormatted
            => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(Duration), true);
        [BsonIgnoreIfNull]
        public List<GoogleDirectionsRoutesLeg>? Legs { get; set; }
    }
}
