/*
 * Carries one snapshot of numeric speed, engine and fuel readings plus a GPS position, with no
 * logic of its own.
 */
using _torveRen.Common.Data.Device;

namespace _torveRen.Common.Device
{
    public class TelemetryFixDataNew
    {
        public double SpeedWorking { get; set; }
        public double RpmWorking { get; set; }
        public double Odometer { get; set; }
        public double FuelConsumption { get; set; }
        public double FuelLevel { get; set; }
        public double AdBlueLevel { get; set; }
        public double FuelLevel2 { get; set; }
        public double EngineTemperature { get; set; }
        public double AceleratorPedalPositionAverage { get; set; }

        /// <summary>
        /// Position stays null until assigned, and every double defaults to zero, so an unset
        /// reading looks the same as a zero one.
        /// </summary>
        public DeviceGpsData Position { get; set; }
    }
}
