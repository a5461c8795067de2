/*
 * Describes a point of interest with code, radius, coordinates, speed and RPM control rules,
 * display color, priority and a history-only flag.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device
{
    public class PointOfInterestData
    {
        public string Id { get; set; }
        public string AreaTypeId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Prefixes the code when one exists, so Code "12" and Name "Depot" give "12 - Depot"; a
        /// null or empty code gives just the name.
        /// </summary>
        public string NameFormatted => string.IsNullOrEmpty(Code)
            ? Name
            : Code + " - " + Name;
        public int? FullAddressHashCode { get; set; }
        public string Code { get; set; }
        public int Radius { get; set; }
        public int MaxTimeIn { get; set; }
        public int? Priority { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<PointOfInterestSpeedControl> SpeedControl { get; set; }
        public List<PointOfInterestRpmControl> RpmControl { get; set; }
        public string Color { get; set; }
        
        public bool? IsHistoryOnly { get; set; }
        /// <summary>
        /// Null counts as false.
        /// </summary>
        public bool IsHistoryOnlyValue => IsHistoryOnly.GetValueOrDefault();

        public DateTime CreationTime { get; set; }
    }
}
