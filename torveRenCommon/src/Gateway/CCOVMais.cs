/*
 * Enriches GPS positions and device event logs with trip-monitoring records fetched from a remote
 * REST API over a time window. A static bearer token is shared by every instance: the constructor
 * fetches one if none is held, and GetAll fetches a new one when the API answers Unauthorized.
 * ProcessPositions and GetByEvents sort their input, call GetAll with a window built from those
 * records, and match each record to a monitoring whose trip interval contains its creation time.
 * Each public method catches its own exceptions and logs them, so callers see no exceptions.
 */
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using _torveRen.Common.Data;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Gateway;

public class CCOVMais
{
    private const string Url = "https://www.ccovmais.com.br/api/";

    /// <summary>
    /// Static, so a token obtained by one instance is reused by all later instances until
    /// Authenticate replaces it.
    /// </summary>
    private static string? Token;

    private static string Login => "<login>";
    private static string Password => "<password>";

    public CCOVMais()
    {
        // Authentication runs only while no token is held; if it fails, the token stays empty and
        // the next instance tries again.
        if (string.IsNullOrEmpty(Token))
        {
            Authenticate();
        }
    }

    public void Authenticate()
    {
        try
        {
            // Sends the credentials as a password-grant request; the token is read from the
            // response body below.
            var restClient = new RestClient(Url + "auth");
            var request = new RestRequest();
            request.Method = Method.Post;
            request.AddParameter("username", Login);
            request.AddParameter("password", Password);
            request.AddParameter("grant_type", "password");
            RestResponse response = restClient.Execute(request);

            // The body is parsed before the status is checked, so a body that is not JSON throws
            // here and is logged by the catch rather than by the message below.
            var jToken = JObject.Parse(response.Content!).First;
            if (jToken == null || response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage("Erro ao identificar", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return;
            }

            // The token is the value of the first property of the JSON object, whatever that
            // property is named; on failure the previous token is kept.
            Token = jToken.First?.ToString();
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
        }
    }

    /// <summary>
    /// Sets QuanetoMonitoring on each position whose device is known, and replaces the caller's
    /// list with a copy sorted by CreationTime. If the list is empty or no monitorings come back,
    /// the list is left as it was.
    /// </summary>
    public void ProcessPositions(ref List<Data.Device.DeviceGpsData> positions, List<Domain.Device> devices)
    {
        try
        {
            if (!positions.Any())
            {
                return;
            }

            var fimHoje = DateTimeUtil.UtcNow;
            positions = positions.OrderBy(x => x.CreationTime).ToList();

            // One request covers all plates; GetAll widens this window by 12 hours on each side,
            // so it spans from 24 hours before now to 12 hours after now.
            var monitorings = GetAll(devices.Select(x => x.Plate).ToList(), fimHoje.AddHours(-12),
                fimHoje);
            if (monitorings == null
                || monitorings.Count == 0)
            {
                return;
            }

            foreach (var position in positions)
            {
                // Positions whose ID_Device matches no device's ID_String keep their current
                // monitoring value.
                var device = devices.FirstOrDefault(x => x.ID_String == position.ID_Device);
                if (device == null)
                {
                    continue;
                }

                // The plate test is a case-insensitive substring match, and a trip with no end or
                // cancel time matches every position from its start onward. When several trips
                // match, the last one in the API's order wins, and a position with no match gets
                // null.
                position.QuanetoMonitoring = monitorings?.LastOrDefault(x =>
                    x.Plate.ToUpper().Contains(device.Plate.ToUpper())
                    && position.CreationTime >= x.DateTravelStartFormatted
                    && (x.DateTravelEndedOrCanceledFormatted == null ||
                        position.CreationTime <= x.DateTravelEndedOrCanceledFormatted));
            }
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
        }
    }

    /// <summary>
    /// Copies driver, origin, destination, status and monitoring number onto each event log whose
    /// time falls inside a trip for the given plate. The caller's list is replaced with a copy
    /// sorted by CreationTime.
    /// </summary>
    public void GetByEvents(ref List<Domain.DeviceEventLog>? deviceEventLogs, string plate)
    {
        try
        {
            if (!deviceEventLogs!.Any())
            {
                return;
            }
            
            deviceEventLogs = deviceEventLogs!.OrderBy(x => x.CreationTime).ToList();
            // The window runs from the earliest to the latest event, which the sort just made the
            // first and last elements.
            var monitorings = GetAll(new List<string> { plate }, deviceEventLogs.First().CreationTime,
                deviceEventLogs.Last().CreationTime);
            if (monitorings?.Count == 0)
            {
                return;
            }

            foreach (var deviceEventLog in deviceEventLogs)
            {
                // No plate filter is needed because only one plate was requested. If GetAll
                // returned null, this yields null and every log is left unchanged.
                var monitoring =
                    monitorings?.LastOrDefault(x =>
                        deviceEventLog.CreationTime >= x.DateTravelStartFormatted
                        && (x.DateTravelEndedOrCanceledFormatted == null ||
                            deviceEventLog.CreationTime <= x.DateTravelEndedOrCanceledFormatted));

                if (monitoring == null)
                {
                    continue;
                }

                deviceEventLog.DriverName = monitoring.DriverName;
                deviceEventLog.Origin = monitoring.OriginCustomer;
                deviceEventLog.Destiny = monitoring.DestinationCustomer;
                deviceEventLog.Status = monitoring.StatusDescription;
                deviceEventLog.MonitoringNumber = monitoring.SMNumber;
            }
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
        }
    }

    /// <summary>
    /// Returns the monitorings for the given plates within a window widened by 12 hours on each
    /// side. It returns null on a non-OK status or on any exception.
    /// </summary>
    public List<Data.Api.QuanetoMonitoring>? GetAll(List<string> plates, DateTime startDate, DateTime endDate)
    {
        try
        {
            var options = new RestClientOptions(Url + "monitoringRequest/getAll")
            {
                Authenticator = new RestSharp.Authenticators.OAuth2.OAuth2AuthorizationRequestHeaderAuthenticator(
                    Token!, "Bearer")
            };
            var request = new RestRequest { Method = Method.Get, RequestFormat = DataFormat.Json };
            // The "u" format ends in seconds and a trailing Z. Dropping the last four characters
            // turns text ending in 14:05:09Z into text ending in 14:05, so minute precision is
            // sent.
            var startDateNew = $"{startDate.AddHours(-12):u}";
            var endDateNew = $"{endDate.AddHours(12):u}";
            startDateNew = startDateNew[..^4];
            endDateNew = endDateNew[..^4];
            request.AddParameter("startDate", startDateNew);
            request.AddParameter("endDate", endDateNew);
            // Plates go in a single parameter, separated by semicolons.
            request.AddParameter("vehicles", string.Join(";", plates.ToArray()));

            var client = new RestClient(options);
            var response = client.Execute(request);
            // A 401 triggers one re-authentication and one retry of the same request with a client
            // built on the new token; a second failure falls through to the status check.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                Authenticate();
                options = new RestClientOptions(Url + "monitoringRequest/getAll")
                {
                    Authenticator = new RestSharp.Authenticators.OAuth2.OAuth2AuthorizationRequestHeaderAuthenticator(
                        Token!, "Bearer")
                };
                client = new RestClient(options);
                response = client.Execute(request);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage("Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }

            // Entries without a travel start date are dropped, so the matching in ProcessPositions
            // and GetByEvents always has a start to compare against.
            return JsonConvert.DeserializeObject<List<Data.Api.QuanetoMonitoring>>(response.Content!,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore, DateFormatString = "yyyy-MM-dd HH:mm:ss"
                })?.Where(x => x.DateTravelStartFormatted != null).ToList();
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            return null;
        }
    }
}
