/*
 * Records weather ranges, tank washing and rain notes for a spray prescription; WashTank must be
 * present on read, and every other field is optional.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class PrescriptionSprayConditions
    {
        [BsonIgnoreIfNull]
        public string Observation { get; set; }
        [BsonIgnoreIfNull]
        public Range RangeTemperature { get; set; }
        [BsonIgnoreIfNull]
        public Range RangeHumidity { get; set; }
        [BsonIgnoreIfNull]
        public Range RangeWind { get; set; }
        [BsonRequired]
        public bool WashTank { get; set; }
        [BsonIgnoreIfNull]
        public string WashTankObservation { get; set; }
        [BsonIgnoreIfNull]
        public bool? Rain { get; set; }
        [BsonIgnoreIfNull]
        public string RainObservation { get; set; }
    }
    /// <summary>
    /// A numeric interval; nothing in this class checks that Start is no greater than End.
    /// </summary>
    public class Range
    {
        public double Start { get; set; }
        public double End { get; set; }
    }
}
