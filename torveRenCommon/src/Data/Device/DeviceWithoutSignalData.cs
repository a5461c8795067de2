/*
 * Carries a device's id, name, power-supply reading, date text, driver and area names, and a
 * DeviceSummaryLeadTime value, with no logic.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device
{
    public class DeviceWithoutSignalData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public float PowerSupply { get; set; }
        public string Date { get; set; }
        public string DriverName { get; set; }
        public string AreaName { get; set; }
        public DeviceSummaryLeadTime LeadTimeInfo { get; set; }
    }
}
