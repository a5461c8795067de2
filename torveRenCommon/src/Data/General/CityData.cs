/*
 * Describes a city by name, code, coordinates, county and state district.
 */
namespace _torveRen.Common.Data.General;

public class CityData
{
    public string Name { get; set; }
    public string Code { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string County { get; set; }
    public string StateDistrict { get; set; }
}
