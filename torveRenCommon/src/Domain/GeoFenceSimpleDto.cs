/*
 * Carries a geofence's optional id and its name.
 */
namespace _torveRen.Common.Domain;

public class GeoFenceSimpleDto
{
    public string? Id { get; set; }
    public string Name { get; set; }
}
