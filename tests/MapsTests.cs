using System.Xml.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Maps;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static _torveRen.Common.Enumerator.Telemetry;

namespace _torveRen.Tests;

public class MapsTests
{
    /// <summary>The KML builders return the stream where the writer left it; a caller reads its bytes.</summary>
    static XDocument Read(MemoryStream kml) => XDocument.Load(new MemoryStream(kml.ToArray()));
    static IEnumerable<XElement> All(XContainer kml, string name) => kml.Descendants().Where(e => e.Name.LocalName == name);
    static string Text(XElement element, string name) => ((string)element.Elements().First(e => e.Name.LocalName == name)).Trim();

    /// <summary>A sprayer working a straight strip northwards, ~11 m a step, then moved and keyed.</summary>
    static List<PropertyLatLngData> Track() => Enumerable.Range(0, 9).Select(i => new PropertyLatLngData
    {
        Lat = -23.30 + i * 0.0001, Lng = -51.10 + i * 0.00002, TimeElapsed = 10, Speed = 8, Sections = [true],
        TransmissionReason = i switch { 5 => TransmissionReason.MACHINE_DISLOCATING_EVENT, 6 => TransmissionReason.MACHINE_ACCESSORY_KEY_EVENT, _ => TransmissionReason.MACHINE_WORKING_EVENT },
    }).ToList();

    [Fact]
    public void PathBuilder_turns_a_short_track_into_worked_strips_a_displacement_line_and_a_key_point()
    {
        var track = Track();
        track[1].Sections = null; // a working sample without section data draws no strip
        var json = JObject.Parse(PathBuilder.Generate(track, "Genérico", EVehicleTypeBehavior.NONE, EnumManufacturer.NONE, 1, 12).ToJson());

        var types = json["features"]!.Select(f => (string)f["geometry"]!["type"]).ToList();
        Assert.Contains("Polygon", types);
        Assert.Contains("LineString", types);
        Assert.Equal(1, types.Count(t => t == "Point"));
        var ring = json["features"]!.First(f => (string)f["geometry"]!["type"] == "Polygon")["geometry"]!["coordinates"]![0]!;
        Assert.Equal(ring.First().ToString(), ring.Last().ToString());
    }

    [Fact]
    public void PathBuilder_smooths_a_jittery_strip_heading_north_as_it_does_one_heading_east()
    {
        // Fixes ~11 m apart swinging about 6 degrees either side of the heading, so near north the
        // legs' bearings alternate about 6 and 354. GeoJson coordinates are [lng, lat].
        static List<double> Tilts(double dLat, double dLng)
        {
            var track = Enumerable.Range(0, 10).Select(i => new PropertyLatLngData
            {
                Lat = i * dLat + i % 2 * dLng / 10, Lng = i * dLng + i % 2 * dLat / 10, TimeElapsed = 10, Speed = 8, Sections = [true],
                TransmissionReason = TransmissionReason.MACHINE_WORKING_EVENT,
            }).ToList();
            var rings = JObject.Parse(PathBuilder.Generate(track, "Genérico", EVehicleTypeBehavior.NONE, EnumManufacturer.NONE, 1, 12).ToJson())["features"]!
                .Where(f => (string)f["geometry"]!["type"] == "Polygon").Select(f => f["geometry"]!["coordinates"]![0]!).ToList();
            // Vertices 1 and 2 are the cross line at the leading point; its tilt from the heading's
            // perpendicular, in degrees. The first and last strips take the raw legs and are skipped.
            return rings.Skip(1).SkipLast(1).Select(r =>
            {
                double x = (double)r[2]![0]! - (double)r[1]![0]!, y = (double)r[2]![1]! - (double)r[1]![1]!;
                return Math.Asin(Math.Abs(x * dLng + y * dLat) / Math.Sqrt(x * x + y * y) / Math.Sqrt(dLat * dLat + dLng * dLng)) * 180 / Math.PI;
            }).ToList();
        }

        var north = Tilts(0.0001, 0);
        var east = Tilts(0, 0.0001);
        Assert.Equal(6, north.Count);
        Assert.All(east, t => Assert.InRange(t, 0, 3));
        Assert.All(north, t => Assert.InRange(t, 0, 3));
    }

    [Fact]
    public void Kml_writes_the_positions_the_route_and_the_areas_of_a_trip()
    {
        var trip = JsonConvert.DeserializeObject<KmlResult>(
            "{name:'Viagem',deviceName:'ABC1D23',features:[{adress:'Rua Um',latitude:'-23.30',longitude:'-51.10',speed:'40'},{adress:'Rua Dois',latitude:'-23,31',longitude:'-51,11',speed:'0'}]," +
            "Areas:[{Name:'Pátio',Point:{Latitude:-23.32,Longitude:-51.12}}]}");

        var full = Read(GenerateKml.Kml(trip));
        Assert.Equal("http://www.opengis.net/kml/2.2", full.Root!.Name.NamespaceName);
        Assert.Equal(["Rua Um", "Rua Dois"], All(full, "Point").Select(p => Text(p.Parent!, "name")));
        Assert.Equal("-51.10,-23.30,0 -51.11,-23.31,0", Text(All(full, "LineString").Single(), "coordinates"));

        var route = Read(GenerateKml.KmlOnlyRoute(trip));
        Assert.Contains("Pátio", All(route, "name").Select(n => (string)n));
        Assert.Equal("-51.10,-23.30,0 -51.11,-23.31,0", Text(All(route, "LineString").Single(), "coordinates"));
    }

    [Fact]
    public void KmlPoints_writes_points_of_interest_and_fences_and_CreateCircle_closes_its_ring()
    {
        var kml = Read(GenerateKml.KmlPoints(
            [new PointOfInterestData { Name = "Posto", Latitude = -23.3, Longitude = -51.1 }],
            [new GeoFenceData { Name = "Fazenda", Points = [new() { Latitude = -23.3, Longitude = -51.1 }, new() { Latitude = -23.4, Longitude = -51.1 }, new() { Latitude = -23.4, Longitude = -51.2 }] }]));
        Assert.Equal(["Fazenda", "Posto"], All(kml, "Placemark").Select(p => Text(p, "name")));
        Assert.Contains("-51.1,-23.3,0", All(kml, "coordinates").Select(c => ((string)c).Trim()));

        var circle = GenerateKml.CreateCircle(new NetTopologySuite.Geometries.Coordinate(-51.1, -23.3), 100, 20);
        Assert.Equal(21, circle.Count);
        Assert.Equal(circle[0], circle[^1]);
    }
}
