/*
 * Carries a point of interest by id, name and code, with a centre coordinate and an integer
 * radius.
 */
namespace _torveRen.Common.Data.Device
{
    public class PointOfInterestApi
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public int Radius { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
