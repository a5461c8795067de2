/*
 * Plain data holder for distance and CO2 totals per device and driver, tagged with a year and
 * month. It has no id of its own and no BSON attributes.
 */
using MongoDB.Bson;

namespace _torveRen.Common.Domain
{
    public class DeviceTripYearly
    {
        public ObjectId DeviceId { get; set; }
        public ObjectId DriverId { get; set; }
        public string DriverName { get; set; } = null!;
        public string DeviceName { get; set; } = null!;
        public double TotalDistance { get; set; }
        public double TotalCo2 { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }
}
