/*
 * Carries numeric telemetry readings (hourmeters, working speed and RPM, odometer, fuel, and
 * weight, spray and area totals) plus an optional position; a plain data holder with no logic.
 */
using _torveRen.Common.Abstractions;
using MongoDB.Bson;

namespace _torveRen.Common.Device
{
    public class TelemetryFixData
    {
        public double HourmeterEngine { get; set; }
        public double HourmeterWorked { get; set; }
        public double SpeedWorking { get; set; }
        public double RpmWorking { get; set; }        
        public double Odometer { get; set; }
        public double FuelConsumption { get; set; }
        public double FuelLevel { get; set; }
        public double TotalWeight { get; set; }
        public double TotalSprayVolume { get; set; }
        public double TotalArea { get; set; }
        /// <summary>
        /// Nullable, so a set of readings can exist without any position attached.
        /// </summary>
        public IDevicePosition? Position { get; set; }
    }
}
