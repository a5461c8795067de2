/*
 * Describes a geofence area: identity, code, area type, a reference coordinate, a list of points,
 * speed and RPM control rules, display color, priority, area-kind flags and creation time.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device
{
    public class GeoFenceData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string NameFormatted { get; set; }
        public string Code { get; set; }
        public int MaxTimeIn { get; set; }
        public string AreaTypeId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<General.PointData> Points { get; set; }
        public List<GeoFenceSpeedControl> SpeedControl { get; set; }
        public List<GeoFenceRpmControl> RpmControl { get; set; }
        public string Color { get; set; }
        public int? Priority { get; set; }
        
        public bool? IsLineString { get; set; }
        
        public bool? IsControlArea { get; set; }
        public bool? IsWorkedArea { get; set; }
        public bool? IsDistributionArea { get; set; }
        
        public bool? IsHistoryOnly { get; set; }
        /// <summary>
        /// Reads the nullable flag with null counted as false, so callers get a plain bool.
        /// </summary>
        public bool IsHistoryOnlyValue => IsHistoryOnly.GetValueOrDefault();

        public DateTime CreationTime { get; set; }
    }
}
