/*
 * These plain Newtonsoft models cover a feature collection, its features, their geometry and an
 * optional style. The JsonProperty attributes set the lowercase and hyphenated JSON keys. GeoJson
 * fills these objects and serializes them.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Maps;

public class GeoJsonResult
{

  #region Properties

  [JsonProperty(PropertyName = "type")]
  public string Type { get; set; }

  [JsonProperty(PropertyName = "features")]
  public List<GeoJsonFeature> Features { get; set; }

  #endregion

}

public class GeoJsonFeature
{

  #region Properties

  [JsonProperty(PropertyName = "id")]
  public string Id { get; set; }

  [JsonProperty(PropertyName = "type")]
  public string Type { get; set; }

  [JsonProperty(PropertyName = "style")]
  public GeoJsonStyle Style { get; set; }

  [JsonProperty(PropertyName = "properties")]
  public object Properties { get; set; }

  [JsonProperty(PropertyName = "geometry")]
  public GeoJsonGeometry Geometry { get; set; }

  [JsonProperty(PropertyName = "radius")]
  public double? Radius { get; set; }

  #endregion

}

public class GeoJsonGeometry
{

  #region Properties

  [JsonProperty(PropertyName = "type")]
  public string Type { get; set; }

  /// <summary>
  /// Typed as object because its shape varies: one double array for a point, a list of arrays for a
  /// multipoint or line, and a list of such lists for a polygon.
  /// </summary>
  [JsonProperty(PropertyName = "coordinates")]
  public object Coordinates { get; set; }

  [JsonProperty(PropertyName = "strokeColor")]
  public string StrokeColor { get; set; }

  #endregion

}

public class GeoJsonStyle
{

  #region Properties

  [JsonProperty(PropertyName = "fill")]
  public string Fill { get; set; }

  [JsonProperty(PropertyName = "stroke-width")]
  public double StrokeWidth { get; set; }

  [JsonProperty(PropertyName = "fill-opacity")]
  public double FillOpacity { get; set; }

  #endregion

}
