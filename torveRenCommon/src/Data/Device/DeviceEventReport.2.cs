/*
 * Holds one row of an event report. Every field is already text, including the date, total time
 * and coordinates, so callers must format values before filling it. CommentsCount is the only
 * field that stays numeric.
 */
namespace _torveRen.Common.Data.Device
{
    public class DeviceEventReport
    {
        public string Device { get; set; }
        public string DeviceGroup { get; set; }
        public string Driver { get; set; }
        public string DriverGroup { get; set; }
        public string Ignition { get; set; }
        public string Area { get; set; }
        public string Type { get; set; }
        public string DateTime { get; set; }
        public string TotalTime { get; set; }
        public string Origin { get; set; }
        public string Destiny { get; set; }
        public string MonitoringStatus { get; set; }
        public string MonitoringNumber { get; set; }
        public string RoadType { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Comments { get; set; }
        public int CommentsCount { get; set; }
    }
}
