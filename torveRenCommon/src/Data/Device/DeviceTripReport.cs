/*
 * Plain carrier for one trip row of a device report, with no behaviour of its own.
 */
namespace _torveRen.Common.Data.Device
{
    /// <summary>
    /// All seventeen properties are strings with no parsing or checks, so units, formats and number
    /// styles are whatever the code filling them chose.
    /// </summary>
    public class DeviceTripReport
    {
        public string Ignition { get; set; }
        public string Date { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Total { get; set; }
        public string MaxSpeed { get; set; }
        public string Distance { get; set; }
        public string EndOdometer { get; set; }
        public string StartOdometer { get; set; }
        public string Place { get; set; }
        public string EndAddress { get; set; }
        public string PointOfInterest { get; set; }
        public string DeviceName { get; set; }
        public string DriverName { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string TotalTimeMovingInSeconds { get; set; }

    }
}
