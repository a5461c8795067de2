/*
 * Wraps a feature collection under a "geojson" key for serialization.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Maps;

public class GeoJsonMapping
{

  #region Properties

  [JsonProperty(PropertyName = "geojson")]
  public GeoJsonResult Result { get; set; }

  #endregion

}
