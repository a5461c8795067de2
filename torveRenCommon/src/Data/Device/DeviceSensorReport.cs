/*
 * A text-only sensor report row; date, start, end, total and place arrive preformatted, so no
 * conversion happens here.
 */
namespace _torveRen.Common.Data.Device
{
    public class DeviceSensorReport
    {
        public string Name { get; set; }
        public string Date { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Total { get; set; }
        public string Place { get; set; }
        public string PointOfInterest { get; set; }
        public string DeviceName { get; set; }
    }
}
