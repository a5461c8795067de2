/*
 * A string-only counterpart of the temperature report types: one object per device holds a list of
 * point entries whose ids, times and labels are plain strings.
 */
using System.Collections.Generic;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportTemperatureDataDto
    {
        public string DeviceId { get; set; }
        public List<DeviceReportTempratureDataDtoAux> Data { get; set; }
    }

    /// <summary>
    /// Mirrors DeviceReportTempratureData member for member, but EventsTypeFormatted, TypeName and
    /// Address are plain settable fields here and must be filled in by whoever builds the object.
    /// </summary>
    public class DeviceReportTempratureDataDtoAux
    {
        public string GpsId { get; set; }
        public double Speed { get; set; }
        public int Rpm { get; set; }
        public double Odometer { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double PowerSupply { get; set; }
        public double Temperature1 { get; set; }
        public double Temperature2 { get; set; }
        public string EventsTypeFormatted { get; set; }
        public string TypeName { get; set; }
        public bool EngineRunning { get; set; }
        public int Ignition { get; set; }
        public bool IgnitionOn { get; set; }
        public string CreationTime { get; set; }
        public string Address { get; set; }
    }
}
