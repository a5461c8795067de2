/*
 * Groups journey periods by title and type, each holding time slots given both as display strings
 * and as integer positions, tagged with the device and an automatic-meal flag.
 */
namespace _torveRen.Common.Data.Device
{
    public class JourneyPeriodData
    {
        public string Title { get; set; }
        public int Type { get; set; }
        public List<JourneyPeriodTimeData> Periods { get; set; }
    }

    public class JourneyPeriodTimeData
    {
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public bool IsAutomaticMeal { get; set; }
    }
}
