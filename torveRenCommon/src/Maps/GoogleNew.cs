/*
 * Calls the Google Maps Geocoding and Directions web services over HTTP and maps their JSON
 * replies. Each public method builds a request URL that carries the client id from GoogleSettings.
 * It then signs the URL by appending an HMAC-SHA1 signature of the path and query, sends it with a
 * new HttpClient, and deserializes the body into the nested response classes. Geocoding replies go
 * through GetResult, which picks the most precise match and copies its address components into an
 * AddressData. Failures either throw with the URL in the message or, for geocoding called with
 * silentError, come back as a status on the result.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Text;
using _torveRen.Setup.Configuration.Sections;
using Newtonsoft.Json;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using static _torveRen.Common.Text.Text;

namespace _torveRen.Common.Maps;

public class GoogleNew
{

  #region Methods

  /// <summary>
  /// Reverse geocoding, from a coordinate pair to an address. ToString uses the current culture, so
  /// a comma decimal separator is swapped for a dot; for example -23,55 becomes -23.55 in the
  /// latlng parameter.
  /// </summary>
  public static async Task<AddressData> Get(double latitude, double longitude, bool silentError = false)
  {
    string url = "https://maps.googleapis.com/maps/api/geocode/json" +
                 $"?latlng={latitude.ToString().Replace(",", ".")},{longitude.ToString().Replace(",", ".")}" +
                 "&language=pt-BR" +
                 $"&client={GoogleSettings.MapClientId}";
    // The signature covers the URL as it stands, so every parameter must be in place before Sign
    // runs.
    url = GoogleSignedUrl.Sign(url, GoogleSettings.MapCryptoKey);
    return await GetResult(url, silentError);
  }

  /// <summary>
  /// Forward geocoding from free text. It shares GetResult, so the same status and silentError
  /// rules apply.
  /// </summary>
  public static async Task<AddressData> Get(string address, bool silentError = false)
  {
    string url = $"https://maps.googleapis.com/maps/api/geocode/json?address={address}&language=pt-BR&client={GoogleSettings.MapClientId}";
    url = GoogleSignedUrl.Sign(url, GoogleSettings.MapCryptoKey);
    return await GetResult(url, silentError);
  }

  public static async Task<GoogleDirections> GetDirection(
    PointData origin,
    PointData destination,
    List<string> waypoints,
    bool bike = false)
  {
    // InvariantCulture keeps a dot as the decimal separator whatever the machine's culture.
    string originUrl = origin.Latitude.ToString(CultureInfo.InvariantCulture) + "," +
                       origin.Longitude.ToString(CultureInfo.InvariantCulture);
    string destinationUrl = destination.Latitude.ToString(CultureInfo.InvariantCulture) + "," +
                            destination.Longitude.ToString(CultureInfo.InvariantCulture);
    string modeUrlPart = bike ? "&mode=bicycling" : "";
    // An empty list gives an empty waypoints parameter. A null list throws, because string.Join
    // rejects null values.
    string strWayPoints = string.Join("|", waypoints);
    // The optional bicycling mode is appended before signing, so the signature covers it too.
    string url = $"https://maps.googleapis.com/maps/api/directions/json?origin={originUrl}&destination={destinationUrl}&waypoints={strWayPoints}&language=pt-BR&client={GoogleSettings.MapClientId}{modeUrlPart}";
    url = GoogleSignedUrl.Sign(url, GoogleSettings.MapCryptoKey);
    using HttpClient client = new();
    try
    {
      HttpResponseMessage response = await client.GetAsync(new Uri(url));
      GoogleDirections result = JsonConvert.DeserializeObject<GoogleDirections>(await response.Content.ReadAsStringAsync());
      // Any status other than OK throws. Because the throw happens inside the try, the catch below
      // wraps it again, and the final message holds both texts and the URL twice.
      if (result.Status != "OK")
      {
        throw new Exception($"Google Maps: status = {result.Status} ({url})");
      }
      return result;
    }
    catch (Exception error)
    {
      throw new Exception($"Google Maps: {error} ({url})");
    }
  }

  #endregion

  #region Private methods

  /// <summary>
  /// The return value depends on the reply. It is null when the status is OK but the results list
  /// is empty. It is an AddressData holding only a status when the status is not OK, or when an
  /// error occurs, and silentError is set. Otherwise it is an AddressData with the point and
  /// address parts.
  /// </summary>
  private static async Task<AddressData> GetResult(string url, bool silentError)
  {
    AddressData data = null;
    using HttpClient client = new();
    try
    {
      HttpResponseMessage response = await client.GetAsync(new Uri(url));
      GoogleAddressResult result = JsonConvert.DeserializeObject<GoogleAddressResult>(await response.Content.ReadAsStringAsync());
      if (result.Status != "OK")
      {
        if (!silentError)
        {
          throw new Exception($"Google Maps: status = {result.Status} ({url})");
        }
        data = new AddressData { Status = result.Status };
      }
      else
      {
        if (result.Results.Count > 0)
        {
          data = new AddressData { Status = result.Status };
          // Picks the result with the highest Confidence. OrderByDescending is stable, so among
          // equal ranks the result that comes first in the reply wins.
          GoogleAddressResultAddress address = result.Results.OrderByDescending(x => x.Geometry.Confidence).First();
          if (address.Geometry != null)
          {
            data.Point = new PointData {
              Latitude = address.Geometry.Location.Latitude,
              Longitude = address.Geometry.Location.Longitude
            };
          }
          // Each component goes to the field for the first of its types that this chain matches. A
          // later component of the same type overwrites the earlier value.
          foreach (GoogleAddressComponents item in address.Components)
          {
            if (item.Types.Contains("street_number"))
            {
              data.StreetNumber = CleanupMapNames(item.LongName);
            }
            else if (item.Types.Contains("route"))
            {
              data.Street = CleanupMapNames(item.LongName);
            }
            else if (item.Types.Contains("locality"))
            {
              data.City = CleanupMapNames(item.LongName);
            }
            else if (item.Types.Contains("administrative_area_level_1"))
            {
              data.State = CleanupMapNames(item.LongName);
            }
            else if (item.Types.Contains("administrative_area_level_2"))
            {
              // The result depends on component order. For components [level_2 "X", locality "Y"],
              // the code sets City to "X", then locality overwrites it with "Y", and State2 stays
              // unset. For [locality "Y", level_2 "X"], City is "Y" and State2 is "X".
              if (string.IsNullOrEmpty(data.City))
              {
                data.City = CleanupMapNames(item.LongName);
              }
              else
              {
                data.State2 = CleanupMapNames(item.LongName);
              }
            }
            else if (item.Types.Contains("administrative_area_level_3"))
            {
              data.State3 = CleanupMapNames(item.LongName);
            }
            else if (item.Types.Contains("country"))
            {
              data.Country = CleanupMapNames(item.LongName);
            }
            else if (item.Types.Contains("postal_code"))
            {
              data.Postcode = CleanupMapNames(item.LongName);
            }
          }
        }
      }
    }
    catch (Exception error)
    {
      // Without silentError, every exception is wrapped and thrown again, including the status
      // exception thrown above. With silentError, transport and parsing failures come back as
      // status "ERROR" with the exception text.
      if (!silentError)
      {
        throw new Exception($"Google Maps: {error} ({url})");
      }
      data = new AddressData {
        Status = "ERROR",
        Exception = error.ToString()
      };
    }
    return data;
  }

  private struct GoogleSignedUrl
  {
    /// <summary>
    /// The key arrives in URL-safe base64, so '-' and '_' are turned back into '+' and '/' before
    /// decoding. The HMAC-SHA1 is computed over the ASCII bytes of the path plus the query only.
    /// The result is converted back to URL-safe base64 and appended as the last parameter.
    /// </summary>
    public static string Sign(string url, string keyString)
    {
      ASCIIEncoding encoding = new();
      byte[] key = Convert.FromBase64String(keyString.Replace("-", "+").Replace("_", "/"));
      Uri uri = new(url);
      byte[] encodedPathAndQueryBytes = encoding.GetBytes(uri.LocalPath + uri.Query);
      HMACSHA1 hmac = new(key);
      string signature = Convert.ToBase64String(hmac.ComputeHash(encodedPathAndQueryBytes));
      signature = signature.Replace("+", "-").Replace("/", "_");
      return uri.Scheme + "://" + uri.Host + uri.LocalPath + uri.Query + "&signature=" + signature;
    }
  }

  #endregion

  #region Classes

  /// <summary>
  /// Geocoding reply: a status plus the candidate results.
  /// </summary>
  public class GoogleAddressResult
  {

    #region Properties

    [JsonProperty("results")]
    public List<GoogleAddressResultAddress> Results { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    #endregion

  }

  public class GoogleAddressResultAddress
  {

    #region Properties

    [JsonProperty("formatted_address")]
    public string FullAddress { get; set; }

    [JsonProperty("address_components")]
    public List<GoogleAddressComponents> Components { get; set; }

    [JsonProperty("geometry")]
    public GoogleAddressGeometry Geometry { get; set; }

    [JsonProperty("place_id")]
    public string PlaceId { get; set; }

    #endregion
    
  }
  
  public class GoogleAddressComponents
  {

    #region Properties

    [JsonProperty("long_name")]
    public string LongName { get; set; }
    
    [JsonProperty("short_name")]
    public string ShortName { get; set; }

    [JsonProperty("types")]
    public List<string> Types { get; set; }

    #endregion

  }
  
  public class GoogleAddressGeometry
  {

    #region Properties

    [JsonProperty("location")]
    public GoogleAddressGeometryLocation Location { get; set; }

    [JsonProperty("location_type")]
    public string Type { get; set; }
    
    /// <summary>
    /// Ranks location_type to choose among results: ROOFTOP 10, RANGE_INTERPOLATED 8,
    /// GEOMETRIC_CENTER 6, APPROXIMATE 4, anything else 2. ToUpper makes the match ignore case.
    /// </summary>
    public int Confidence {
      get {
        int value;
        switch (Type.ToUpper()) {
          case "ROOFTOP":
            value = 10;
            break;
          case "RANGE_INTERPOLATED":
            value = 8;
            break;
          case "GEOMETRIC_CENTER":
            value = 6;
            break;
          case "APPROXIMATE":
            value = 4;
            break;
          default:
            value = 2;
            break;
        }
        return value;
      }
    }
    
    #endregion

  }
  
  public class GoogleAddressGeometryLocation
  {

    #region Properties

    [JsonProperty("lat")]
    public double Latitude { get; set; }

    [JsonProperty("lng")]
    public double Longitude { get; set; }

    #endregion

  }

  /// <summary>
  /// Directions reply. GetDirection returns it whole once the status is OK.
  /// </summary>
  public class GoogleDirections
  {

    #region Properties

    [JsonProperty("geocoded_waypoints")]
    public List<GoogleDirectionsGeocoded> Geocoded { get; set; }

    [JsonProperty("routes")]
    public List<GoogleDirectionsRoute> Routes { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    #endregion

  }
  
  public class GoogleDirectionsGeocoded
  {

    #region Properties

    [JsonProperty("geocoder_status")]
    public string Geocoder { get; set; }

    [JsonProperty("place_id")]
    public string PlaceId { get; set; }
    
    [JsonProperty("types")]
    public List<string> Types { get; set; }
    
    #endregion

  }
  
  public class GoogleDirectionsRoute
  {

    #region Properties

    [JsonProperty("bounds")]
    public GoogleDirectionsRoutesBounds Bounds { get; set; }

    [JsonProperty("copyrights")]
    public string Copyrights { get; set; }

    [JsonProperty("legs")]
    public List<GoogleDirectionsRoutesLeg> Legs { get; set; }

    [JsonProperty("overview_polyline")]
    public GoogleDirectionsRoutesPolyline Polyline { get; set; }

    [JsonProperty("summary")]
    public string Summary { get; set; }

    [JsonProperty("waypoint_order")]
    public List<int> WaypointOrder { get; set; }

    #endregion

  }
  
  public class GoogleDirectionsRoutesBounds
  {

    #region Properties

    [JsonProperty("northeast")]
    public GoogleAddressGeometryLocation Northeast { get; set; }

    [JsonProperty("southwest")]
    public GoogleAddressGeometryLocation Southwest { get; set; }

    #endregion

  }
  
  public class GoogleDirectionsRoutesLeg
  {

    #region Properties

    [JsonProperty("distance")]
    public GoogleDirectionsRoutesTxtValue Distance { get; set; }

    [JsonProperty("duration")]
    public GoogleDirectionsRoutesTxtValue Duration { get; set; }

    [JsonProperty("start_address")]
    public string StartAddress { get; set; }

    [JsonProperty("start_location")]
    public GoogleAddressGeometryLocation StartLocation { get; set; }

    [JsonProperty("end_address")]
    public string EndAddress { get; set; }

    [JsonProperty("end_location")]
    public GoogleAddressGeometryLocation EndLocation { get; set; }

    [JsonProperty("steps")]
    public List<GoogleDirectionsRoutesStep> Steps { get; set; }

    #endregion

  }
  
  public class GoogleDirectionsRoutesStep
  {

    #region Properties

    [JsonProperty("distance")]
    public GoogleDirectionsRoutesTxtValue Distance { get; set; }

    [JsonProperty("duration")]
    public GoogleDirectionsRoutesTxtValue Duration { get; set; }

    [JsonProperty("html_instructions")]
    public string Instructions { get; set; }

    [JsonProperty("maneuver")]
    public string Maneuver { get; set; }

    [JsonProperty("start_location")]
    public GoogleAddressGeometryLocation StartLocation { get; set; }

    [JsonProperty("end_location")]
    public GoogleAddressGeometryLocation EndLocation { get; set; }

    [JsonProperty("polyline")]
    public GoogleDirectionsRoutesPolyline Polyline { get; set; }

    [JsonProperty("travel_mode")]
    public string TravelMode { get; set; }

    #endregion

  }
  
  /// <summary>
  /// A distance or duration as display text plus a numeric value.
  /// </summary>
  public class GoogleDirectionsRoutesTxtValue
  {

    #region Properties

    [JsonProperty("text")]
    public string Text { get; set; }
    
    /// <summary>
    /// Shortens Portuguese duration words. "horas" is replaced before "hora", and "minutos" before
    /// "minuto", so plurals don't leave a stray "s"; for example "1 hora 5 minutos" becomes "1 h 5
    /// min".
    /// </summary>
    [JsonIgnore]
    public string TextFormatted {
      get {
        return Text.Replace("horas", "h").Replace("hora", "h").Replace("minutos", "min").Replace("minuto", "min");
      }
    }

    [JsonProperty("value")]
    public int Value { get; set; }

    #endregion

  }
  
  public class GoogleDirectionsRoutesPolyline
  {

    #region Properties

    /// <summary>
    /// Encoded polyline string exactly as received; nothing here decodes it.
    /// </summary>
    [JsonProperty("points")]
    public string Points { get; set; }

    #endregion

  }

  #endregion

}
