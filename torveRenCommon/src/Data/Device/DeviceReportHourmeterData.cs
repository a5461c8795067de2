/*
 * Holds one hourmeter report row in which every field, including times, durations, distance and
 * average speed, is already a display string.
 */
namespace _torveRen.Common.Data.Device
{
    public class DeviceReportHourmeterData
    {
        public string Start { get; set; }

        public string End { get; set; }

        public string IgnitionOn { get; set; }

        public string EngineOn { get; set; }

        public string Moving { get; set; }

        public string Distance { get; set; }

        public string AverageSpeed { get; set; }
    }
}
