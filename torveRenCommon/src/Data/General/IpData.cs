/*
 * Holds an IP address together with its latitude, longitude, city, state, country and country
 * code.
 */
namespace _torveRen.Common.Data.General
{
    public class IpData
    {
        public string Ip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
    }
}
