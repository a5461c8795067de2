/*
 * A flat row of text fields for one stop in a report; times, totals and ignition flags arrive
 * preformatted as strings, so nothing is computed here.
 */
namespace _torveRen.Common.Data.Device
{
    public class DeviceReportStopData
    {
        public string DeviceName { get; set; }
        public string DriverName { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string TotalTime { get; set; }
        public string IgnitionOn { get; set; }    
        public string EngineRunning { get; set; }
        public string Address { get; set; }
        public string AreaName { get; set; }
    }
}
