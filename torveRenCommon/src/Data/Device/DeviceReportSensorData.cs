/*
 * Holds one sensor activity interval for a device. Its duration is computed from Start and End and
 * rendered as text through DateTimeUtil.GetFormattedTimeSpan using fixed flag arguments.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportSensorData
    {
        public EnumSensorType SensorType { get; set; }
        public string SensorName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public TimeSpan TotalTimeSpan
        {
            get
            {
                // End minus Start, computed on each read; the span is negative if End precedes
                // Start.
                return End.Subtract(Start);
            }
        }

        public string Total
        {
            get
            {
                return DateTimeUtil.GetFormattedTimeSpan(TotalTimeSpan, false, true, false, false, false);
            }
        }

        public string TotalGrouped { get; set; }
        public string Place { get; set; }
        public string PointOfInterest { get; set; }
    }
}
