/*
 * Sends vehicle positions to the tracking platform as JSON, using a bearer token from an OAuth
 * client-credentials grant. The instance keeps the token passed in and replaces it only when
 * AuthenticateWithCredentials gets a 200 with a non-empty JSON body. SendPositions maps each
 * message to a Position and posts the whole batch in one request. On a 401 it re-authenticates
 * once and resends. Failures are written to the logger rather than thrown, so callers get no
 * result or signal back.
 */
using System.Net;
using _torveRen.Common.Domain;
using _torveRen.Common.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace _torveRen.Common.Gateway;

/// <summary>
/// The token passed in is used as is for the first send; the credentials are only used after a 401.
/// </summary>
public class Nstech(string userName, string password, string token)
{
    private const string urlAuth = "https://auth.nstech.com.br/realms/zeus/protocol/openid-connect/token";
    private const string url = "https://zeus.nstech.com.br/api/integra/";
    private const string technologyId = "YOUR_TECHNOLOGY_ID";
    private const string accountId = "YOUR_ACCOUNT_ID";

    private string token = token;
    private readonly string clientId = userName;
    private readonly string clientSecret = password;

    private static readonly RestRequest defaultRequest = new()
    {
        Method = Method.Post,
        RequestFormat = DataFormat.Json
    };

    /// <summary>
    /// Posts the credentials as form fields and reads access_token from the root of the JSON reply;
    /// First only checks that the object has any property. A non-200 or empty object logs the
    /// client id and keeps the old token; a null or non-JSON body throws inside the try, is logged
    /// and also keeps it.
    /// </summary>
    public void AuthenticateWithCredentials()
    {
        try
        {
            var client = new RestClient(urlAuth);
            var request = new RestRequest
            {
                Method = Method.Post
            };

            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("client_id", clientId);
            request.AddParameter("client_secret", clientSecret);
            var response = client.Execute(request);
            var token = JObject.Parse(response.Content).First;

            if (token == null || response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"[Nstech] Authorization failed - ClientId: {clientId}",
                    Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return;
            }

            this.token = token.Parent?["access_token"]?.ToString();
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
        }
    }

    /// <summary>
    /// Wire shape of one position; JsonProperty maps each property to the snake_case field name
    /// sent in the body.
    /// </summary>
    private class Position
    {
        [JsonProperty("technology_id")]
        public string? TechnologyId { get; set; }
        [JsonProperty("account_id")]
        public string? AccountId { get; set; }
        [JsonProperty("date")] 
        public string? Date { get; set; }
        [JsonProperty("device_id")]
        public string? DeviceId { get; set; }
        [JsonProperty("position_type")]
        public string? PositionType { get; set; }
        [JsonProperty("latitude")]
        public double? Latitude { get; set; }
        [JsonProperty("longitude")]
        public double? Longitude { get; set; }
        [JsonProperty("ignition")]
        public string? Ignition { get; set; }
        [JsonProperty("speed")]
        public int? Speed { get; set; }
        [JsonProperty("odometer")]
        public int? Odometer { get; set; }
    }
    
    /// <summary>
    /// Every entry is sent with the given plate as device_id, not the message's own DeviceId, which
    /// appears only in the error log; a null or empty list returns before any request.
    /// </summary>
    public void SendPositions(List<DeviceMessageNew> positions, string plate)
    {
        if(positions == null || positions.Count == 0)
            return;
        try
        {
            var client = new RestClient(url + "v1/positions");
            var request = new RestRequest
            {
                Method = Method.Post
            };
            request.AddHeader("Authorization", $"Bearer {token}");
            request.AddHeader("Content-Type", "application/json");
            // Speed falls back to 0 when telemetry is missing, while latitude, longitude and
            // odometer stay null. Ignition reads as (Ignition ?? false), so a missing flag gives
            // Off. In the date format T and Z are literal characters, so the time is written as
            // held, with no conversion.
            var requestDto = new
            {
                data = positions.Select(position => new Position
                {
                    TechnologyId = technologyId,
                    AccountId = accountId,
                    Date = position.PositionDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                    DeviceId = plate,
                    PositionType = "GPRS",
                    Latitude = position.Telemetry?.Latitude,
                    Longitude = position.Telemetry?.Longitude,
                    Ignition = position.Flag?.Ignition ?? false ? "On" : "Off",
                    Speed = (int)(position.Telemetry?.Speed ?? 0),
                    Odometer = position.Telemetry?.Odometer == null ? null : (int)position.Telemetry.Odometer
                }).ToList()
            };

            var requestBody = JsonConvert.SerializeObject(requestDto, Formatting.Indented);
            request.AddParameter("application/json", requestBody, ParameterType.RequestBody);
            var response = client.Execute(request);

            // Only one resend is made: if authentication fails the token is unchanged, and the
            // second call goes out with the same header.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                AuthenticateWithCredentials();
                request.AddOrUpdateHeader("Authorization", $"Bearer {token}");
                response = client.Execute(request);
            }

            // Any non-200 here, including a second 401, is logged. The body is read as
            // ErrorResponse for its Title, and a body that isn't JSON throws and lands in the
            // catch.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                var err = JsonConvert.DeserializeObject<ErrorResponse>(response.Content);
                var status = "Error when trying to send positions to Nstech";

                if (err != null)
                {
                    status = err.Title;
                }

                Logger.CaptureMessage($"[Nstech] - {status} - DeviceId: {positions.FirstOrDefault()?.DeviceId}",
                    Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            }
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
        }
    }

    /// <summary>
    /// Error body shape; Json.NET matches the lowercase JSON names to these properties
    /// case-insensitively, and only Title is read.
    /// </summary>
    private class ErrorResponse
    {
        public Dictionary<string, List<string>>? Errors { get; set; }
        public string? Type { get; set; }
        public string? Title { get; set; }
        public int Status { get; set; }
        public string? Detail { get; set; }
        public string? Instance { get; set; }
        public Dictionary<string, object>? Extensions { get; set; }
    }
}
