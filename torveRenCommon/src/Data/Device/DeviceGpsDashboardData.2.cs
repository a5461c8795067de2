/*
 * Holds a device's latest position, speed and ignition state for a dashboard, and flags a lost
 * connection from how old the reading is.
 */
namespace _torveRen.Common.Data.Device {
    using _torveRen.Common.Enumerator;
    using _torveRen.Common.Utilities;
    using System;

    public class DeviceGpsDashboardData
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Speed { get; set; }

        public int Ignition { get; set; }

        public bool Moving { get; set; }

        public DateTime CreationTime { get; set; }

        public bool LostConnection
        {
            get
            {
                var diff = DateTimeUtil.UtcNow.Subtract(CreationTime);
                // Reports lost only when ignition reads ON and the reading is ten or more minutes
                // older than DateTimeUtil.UtcNow. A device with ignition off never counts as lost,
                // however old its data.
                if (this.Ignition == EnumEventType.ON.ToInt() && diff.TotalMinutes >= 10) return true;
                return false;
            }
        }
    }
}
