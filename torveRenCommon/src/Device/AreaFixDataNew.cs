/*
 * Holds one set of numeric machine totals and working values for an area, plus a telemetry
 * parameter object; it has no logic, so callers set and read every property directly.
 */
using MongoDB.Bson;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Device
{
    public class AreaFixDataNew
    {
        public double HourmeterEngine { get; set; }
        public double HourmeterWorked { get; set; }
        public double SpeedWorking { get; set; }
        public double RpmWorking { get; set; }
        public double Odometer { get; set; }
        public double FuelConsumption { get; set; }
        public double TotalWeight { get; set; }
        public double TotalSprayVolume { get; set; }
        public double TotalArea { get; set; }
        /// <summary>
        /// Parameter is a reference that stays null until a caller assigns it, while each double
        /// starts at zero.
        /// </summary>
        public DeviceMetricTelemetryParameter Parameter { get; set; }
    }
}
