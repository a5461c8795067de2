/*
 * Groups a driver's identity and group with the device name, model and group, plus a list of
 * per-month summaries reusing the nested MonthSummary type of DeviceGpsDataYearlySummary.
 */
namespace _torveRen.Common.Data.Device
{
    public class DriverDataSummary
    {
        public string DeviceId { get; set; }
        
        public string DriverId { get; set; }
        public string DriverName { get; set; }
        public string DriverGroup { get; set; }
        
        public string DeviceName { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceGroup { get; set; }
        
        public List<DeviceGpsDataYearlySummary.MonthSummary> SummaryMonthly { get; set; }
    }
  
}
