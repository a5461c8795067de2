using _torveRen.Common.Data.General;

namespace _torveRen.Common.Maps;

/// <summary>
/// Angle conversions and point-list helpers used while tracing paths. Duplicates are judged by
/// LatLngData.Equals and only against the neighbouring point, so a ring can still close on its
/// first point.
/// </summary>
public static class Point
{
    public static double ToRadian(double degrees) => degrees * Math.PI / 180.0;

    public static double ToDegree(double radians) => radians * 180.0 / Math.PI;

    public static void AddNoDuplicate(List<LatLngData> points, LatLngData point)
    {
        if (points.Count == 0 || !points[^1].Equals(point))
            points.Add(point);
    }

    public static List<LatLngData> ClearDuplicatePointsInSequence(List<LatLngData> points)
    {
        if (points == null)
            return null;

        var result = new List<LatLngData>();
        foreach (var point in points)
            AddNoDuplicate(result, point);
        return result;
    }

    /// <summary>
    /// The points an area is stored with: each point repeated right after itself is dropped, as
    /// ClearDuplicatePointsInSequence does for a path.
    /// </summary>
    public static List<PointData> NormalizePoints(List<PointData> points)
    {
        if (points == null)
            return null;

        var result = new List<PointData>();
        foreach (var point in points)
        {
            if (result.Count == 0 || result[^1].Latitude != point.Latitude || result[^1].Longitude != point.Longitude)
                result.Add(point);
        }
        return result;
    }

    /// <summary>
    /// The lower-case name of the compass point nearest to a heading in degrees (0 is north,
    /// clockwise), e.g. 100 gives "e": the name the direction icons are saved under.
    /// </summary>
    public static string NorthAngleName(double heading)
    {
        CardinalPoints[] clockwise = [CardinalPoints.N, CardinalPoints.NE, CardinalPoints.E, CardinalPoints.SE, CardinalPoints.S, CardinalPoints.SW, CardinalPoints.W, CardinalPoints.NW];
        var sector = (int)Math.Round((heading % 360 + 360) % 360 / 45.0) % 8;
        return clockwise[sector].ToString().ToLower();
    }

    /// <summary>
    /// The centre of the polygon's bounding box.
    /// </summary>
    public static PointData GetPolygonCenter(List<PointData> points)
    {
        return new PointData
        {
            Latitude = (points.Min(x => x.Latitude) + points.Max(x => x.Latitude)) / 2,
            Longitude = (points.Min(x => x.Longitude) + points.Max(x => x.Longitude)) / 2
        };
    }

    /// <summary>
    /// The compass point nearest to a heading given as text in degrees (0 is north, clockwise);
    /// text that is not a number counts as 0 (north).
    /// </summary>
    public static CardinalPoints GetCardinal(string northAngle)
    {
        CardinalPoints[] clockwise = [CardinalPoints.N, CardinalPoints.NE, CardinalPoints.E, CardinalPoints.SE, CardinalPoints.S, CardinalPoints.SW, CardinalPoints.W, CardinalPoints.NW];
        var sector = (int)Math.Round((GetNorthAngleValue(northAngle) % 360 + 360) % 360 / 45.0) % 8;
        return clockwise[sector];
    }

    /// <summary>
    /// A heading given as text in degrees, read with either '.' or ',' as the decimal mark; text
    /// that is not a number gives 0.
    /// </summary>
    public static double GetNorthAngleValue(string northAngle)
    {
        return double.TryParse(northAngle?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : 0;
    }

    /// <summary>
    /// Whether the point lies inside the polygon (ray casting, as Geo.IsInsidePolygon).
    /// </summary>
    public static bool IsInsidePolygon(PointData point, List<PointData> polygon)
    {
        return Utilities.Geo.IsInsidePolygon(polygon.Select(x => new LatLngData { Lat = x.Latitude, Lng = x.Longitude }).ToList(),
            new LatLngData { Lat = point.Latitude, Lng = point.Longitude });
    }
}
