/*
 * Names a device, a time interval and a speed value as the input for a partial report.
 */
namespace _torveRen.Common.Data.Device {
    using _torveRen.Common.Utilities;

    public class DataForPartialReport {
        public string DeviceId { get; set; }
        public Interval Interval { get; set; }
        public int Speed { get; set; }
    }
}
