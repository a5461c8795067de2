/*
 * Builds a GeoJSON FeatureCollection in memory by adding point, multipoint, line and polygon
 * features, then returns it as an object or as a JSON string. Each Append method turns its
 * LatLngData input into the nested double-array shape its geometry type needs and adds one feature
 * to the shared list. CreatePolygon turns a path into a closed strip polygon by offsetting each
 * point sideways at two distances. It keeps the last heading in instance state, and the next call
 * reads that heading for its first point, so the order of calls on one instance changes the
 * output.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using Newtonsoft.Json;
using static _torveRen.Common.Utilities.Convert;
using static _torveRen.Common.Utilities.Geo;

namespace _torveRen.Common.Maps;

public class GeoJson
{

  #region Properties

  /// <summary>
  /// Every Append method adds to this collection. Result returns this same instance, so anyone
  /// holding an earlier result sees features appended later.
  /// </summary>
  private readonly GeoJsonResult geoJson;

  /// <summary>
  /// Heading of the last point from the last successful CreatePolygon call. It stays null until
  /// then, so the first point of the first call always takes the plain offset branch.
  /// </summary>
  private double? prioAngle;
  /// <summary>
  /// Feature most recently added by CreatePolygon, replaced on each successful call.
  /// </summary>
  private GeoJsonFeature prioPolygon = new();
  /// <summary>
  /// Cleaned input points of the last successful CreatePolygon call.
  /// </summary>
  private List<LatLngData> prioPoints = new();

  #endregion

  #region Constructors

  public GeoJson() =>
    geoJson = new GeoJsonResult {
      Type = "FeatureCollection",
      Features = new List<GeoJsonFeature>()
    };

  #endregion

  #region Methods

  public GeoJsonResult Result() => geoJson;

  /// <summary>
  /// Newtonsoft default settings write unset members such as Id, Style and Radius as null.
  /// </summary>
  public string ToJson() => JsonConvert.SerializeObject(geoJson);

  public void AppendPoint(LatLngData coordinates, object properties, string id = null, double? radius = null)
  {
    // A null or empty id falls back to a new MongoDB ObjectId string, so every point feature gets
    // an Id.
    GeoJsonFeature d = new() {
      Id = !string.IsNullOrEmpty(id) ? id : ObjectId.GenerateNewId().ToString(),
      Type = "Feature",
      Radius = radius,
      Geometry = new GeoJsonGeometry {
        Type = "Point",
        Coordinates = coordinates.ToArrayOfDouble()
      },
      Properties = properties
    };
    geoJson.Features.Add(d);
  }

  public void AppendMultiPoint(List<LatLngData> coordinates, object properties)
  {
    // Multipoint features get no Id, so they serialize with a null id.
    GeoJsonFeature d = new() {
      Type = "Feature",
      Geometry = new GeoJsonGeometry {
        Type = "MultiPoint",
        Coordinates = coordinates.ToListArrayOfDouble()
      },
      Properties = properties
    };
    geoJson.Features.Add(d);
  }

  public void AppendLineString(List<LatLngData> coordinates, object properties)
  {
    GeoJsonFeature d = new() {
      Type = "Feature",
      Geometry = new GeoJsonGeometry {
        Type = "LineString",
        Coordinates = coordinates.ToListArrayOfDouble()
      },
      Properties = properties
    };
    geoJson.Features.Add(d);
  }

  public void AppendPolygon(
    List<LatLngData> coordinates,
    object properties,
    string id = null,
    GeoJsonStyle style = null)
  {
    // GeoJSON polygon coordinates are a list of rings, and this single outline becomes the only
    // ring. The ring is not closed here; CreatePolygon closes it itself by repeating the first
    // point.
    GeoJsonFeature d = new() {
      Id = !string.IsNullOrEmpty(id) ? id : ObjectId.GenerateNewId().ToString(),
      Type = "Feature",
      Geometry = new GeoJsonGeometry {
        Type = "Polygon",
        Coordinates = new List<List<double[]>>()
        {
          coordinates.ToListArrayOfDouble()
        }
      },
      Properties = properties,
      Style = style
    };
    geoJson.Features.Add(d);
  }

  /// <summary>
  /// Each inner list becomes one ring, kept in the given order. This overload assigns no Id.
  /// </summary>
  public void AppendPolygon(List<List<LatLngData>> coordinates, object properties)
  {
    GeoJsonFeature d = new() {
      Type = "Feature",
      Geometry = new GeoJsonGeometry {
        Type = "Polygon",
        Coordinates = new object()
      },
      Properties = properties
    };
    List<List<double[]>> g = new();
    foreach (List<LatLngData> coordinate in coordinates)
    {
      g.Add(coordinate.ToListArrayOfDouble());
    }
    // Replaces the placeholder object set in the initializer with the finished ring list.
    d.Geometry.Coordinates = g;
    geoJson.Features.Add(d);
  }

  /// <summary>
  /// Each point is offset at heading minus 90 degrees by the first width from
  /// Calculator.SpraySectionBar, and at heading plus 90 degrees by the second width. The ring runs:
  /// first point, the minus-90 side, last point, the plus-90 side reversed, then the first point
  /// again. The method appends this feature and returns it, or returns null when fewer than two
  /// points remain after cleaning.
  /// </summary>
  public GeoJsonFeature CreatePolygon(
    Domain.Device device,
    List<LatLngData> points,
    List<LatLngData> next,
    double width,
    EnumBelbeVikEvent? eventTag,
    int? section,
    dynamic properties)
  {
    double? angle = null;
    // Only indexes 0 and 1 of the returned list are read, so it must hold at least two values.
    List<double> widthSketch = Calculator.SpraySectionBar(device, eventTag, section, width);
    double innerWidth = widthSketch[0];
    double externalWidth = widthSketch[1];
    List<LatLngData> polygon1 = new();
    List<LatLngData> polygon2 = new();
    List<LatLngData> polygonFinal = new();
    // Cleaning runs before the size check, so the check for two or more points applies to the
    // cleaned list.
    points = Point.ClearDuplicatePointsInSequence(points);
    next = Point.ClearDuplicatePointsInSequence(next);
    if (points != null && points.Count > 1)
    {
      for (int i = 0; i < points.Count; i++)
      {
        LatLngData previous = i == 0 ? null : points[i - 1];
        LatLngData point = points[i];
        LatLngData next1 = i == points.Count - 1 ? null : points[i + 1];
        // Every point except the last takes the heading toward its successor. For A, B, C the
        // headings are A to B and B to C, and C's heading comes from the else branch.
        if (i < points.Count - 1)
        {
          angle = Geo.GetAngleDirection(point, next1);
        }
        else
        {
          // The last point has no successor, so its heading comes from next. If next starts at
          // this same point, the heading looks one step further, or back from previous when next
          // holds only that point. With no next, it uses previous to point; otherwise it points
          // toward next's first point. A non-null next must hold at least one point, because
          // First() throws on an empty list.
          if (next != null && point.Equals(next.First()))
          {
            if (next.Count == 1)
            {
              angle = Geo.GetAngleDirection(previous, point);
            }
            else
            {
              angle = Geo.GetAngleDirection(point, next[1]);
            }
          }
          else
          {
            if (next == null)
            {
              angle = Geo.GetAngleDirection(previous, point);
            }
            else
            {
              angle = Geo.GetAngleDirection(point, next.First());
            }
          }
        }
        // The first point of the first call, and every later point of any call, gets exactly one
        // offset on each side.
        if (prioAngle == null || i > 0)
        {
          Point.AddNoDuplicate(polygon1, Geo.SetOffset(point, innerWidth, angle.Value - 90.0));
          Point.AddNoDuplicate(polygon2, Geo.SetOffset(point, externalWidth, angle.Value + 90.0));
        }
        else
        {
          // This is the first point of a call made after an earlier call left a heading. When
          // either condition holds, offsets at the earlier heading are added before the offsets at
          // the current heading, which puts two corners on each side at this point.
          if (angle + 180 > prioAngle &&
              angle + 180 > prioAngle)
          {
            Point.AddNoDuplicate(polygon1, Geo.SetOffset(point, innerWidth, prioAngle.Value - 90.0));
            Point.AddNoDuplicate(polygon2, Geo.SetOffset(point, externalWidth, prioAngle.Value + 90.0));
            Point.AddNoDuplicate(polygon1, Geo.SetOffset(point, innerWidth, angle.Value - 90.0));
            Point.AddNoDuplicate(polygon2, Geo.SetOffset(point, externalWidth, angle.Value + 90.0));
          }
          else if (angle - 180 < prioAngle && angle - 180 < prioAngle)
          {
            Point.AddNoDuplicate(polygon1, Geo.SetOffset(point, innerWidth, prioAngle.Value - 90.0));
            Point.AddNoDuplicate(polygon2, Geo.SetOffset(point, externalWidth, prioAngle.Value + 90.0));
            Point.AddNoDuplicate(polygon1, Geo.SetOffset(point, innerWidth, angle.Value - 90.0));
            Point.AddNoDuplicate(polygon2, Geo.SetOffset(point, externalWidth, angle.Value + 90.0));
          }
          else
          {
            // Otherwise only the current heading is used, the same as in the plain case.
            Point.AddNoDuplicate(polygon1, Geo.SetOffset(point, innerWidth, angle.Value - 90.0));
            Point.AddNoDuplicate(polygon2, Geo.SetOffset(point, externalWidth, angle.Value + 90.0));
          }
        }
      }
      // Side one runs forward and side two is added in reverse, so the outline goes around the
      // strip once. Adding the first point again at the end closes the ring.
      Point.AddNoDuplicate(polygonFinal, points.First());
      polygonFinal.AddRange(polygon1);
      Point.AddNoDuplicate(polygonFinal, points.Last());
      polygon2.Reverse();
      polygonFinal.AddRange(polygon2);
      Point.AddNoDuplicate(polygonFinal, points.First());
      // This state feeds the next call. Here angle holds the heading computed for the last point.
      prioPoints = points;
      prioAngle = angle;
      // Called without an id, AppendPolygon gives the feature a fresh ObjectId. The new feature is
      // then the last in the list, and that feature is both stored and returned.
      AppendPolygon(polygonFinal, properties);
      prioPolygon = geoJson.Features.Last();
      return geoJson.Features.Last();
    }
    // A null list or fewer than two points leaves both the collection and the saved state
    // unchanged.
    return null;
  }

  #endregion

}
