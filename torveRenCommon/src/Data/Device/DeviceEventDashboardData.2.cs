/*
 * Holds an event's numeric type, date and value for dashboard use.
 */
namespace _torveRen.Common.Data.Device {
    using System;

    public class DeviceEventDashboardData {
        public int Type { get; set; }
        public DateTime Date { get; set; }
        public int Value { get; set; }
    }
}
