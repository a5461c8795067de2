/*
 * Wraps two HTTP endpoints of a route-planning service. Reads of drivers and vehicles go through
 * GetRequest with a token header, while position pushes go to a separate tracking endpoint with an
 * API-key header. Every public call builds a fresh RestClient and request, so calls share no
 * connection state; the only shared state is the two credentials fixed at construction and the
 * Exception property. Failures are not thrown to the caller: reads return default (null) and
 * writes return false, with the cause logged through Logger or, for a rejected token on a read,
 * stored in Exception. The nested classes are the JSON shapes exchanged with the service.
 */
using System.Net;
using RestSharp;
using Newtonsoft.Json;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Gateway
{
    public class Simpliroute
    {
        /// <summary>
        /// GetDrivers and GetVehicles append relative paths such as "v1/routes/vehicles/" to this
        /// base, so it must keep its trailing slash.
        /// </summary>
        private const string url = "https://api.simpliroute.com/";

        /// <summary>
        /// Used by both position senders; it is a different host from url and is authorised with
        /// apiKey, not token.
        /// </summary>
        private const string positionUrl = "https://kscl0n19h4.execute-api.us-west-2.amazonaws.com/app/track";

        /// <summary>
        /// Sent as "Token {token}" on every GET made by GetRequest.
        /// </summary>
        private readonly string token;
        /// <summary>
        /// Sent as "ApiKey {apiKey}" on every PUT to positionUrl.
        /// </summary>
        private readonly string apiKey;

        /// <summary>
        /// Set by GetRequest when the service answers 401, so a caller can tell a rejected token
        /// apart from other null results; the position senders do not touch it.
        /// </summary>
        public Exception? Exception { get; set; }

        public Simpliroute(string token, string apiKey)
        {
            this.token = token;
            this.apiKey = apiKey;
        }

        /// <summary>
        /// Returns null rather than an empty list when the request fails, so callers must check for
        /// null.
        /// </summary>
        public List<Driver>? GetDrivers()
        {
            return GetRequest<List<Driver>>(url + "v1/accounts/drivers/");
        }

        public List<Vehicle>? GetVehicles()
        {
            return GetRequest<List<Vehicle>>(url + "v1/routes/vehicles/");
        }

        /// <summary>
        /// Issues a synchronous GET, then maps the status. A 401 stores an Exception and returns
        /// default, any other non-200 status is logged and returns default, and 200 deserializes
        /// the body into T.
        /// </summary>
        public T? GetRequest<T>(string getUrl)
        {
            try
            {
                var clientoptions = new RestClientOptions(getUrl ?? "");
                var client = new RestClient(clientoptions);
                var request = new RestRequest();

                request.Method = Method.Get;
                request.RequestFormat = DataFormat.Json;

                request.AddHeader("Authorization", $"Token {this.token}");
                // Execute is synchronous and blocks the calling thread until the response arrives.
                var response = client.Execute(request);

                // Only 200 counts as success; a 201 or 204 falls into the next branch like any
                // other failure.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Recorded instead of logged, unlike the other failures, so the caller can
                    // report the token problem itself.
                    Exception = new Exception("Token inválido!");
                    return default;
                }
                else if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return default;
                }

                // Newtonsoft throws on null content; that and any malformed JSON end in the catch
                // below and yield default.
                return JsonConvert.DeserializeObject<T>(response.Content);
            }
            catch (Exception ex)
            {
                // Any exception from building, sending or deserializing is logged here, so the
                // method does not throw to its caller.
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return default;
            }
        }

        /// <summary>
        /// Pushes one position by wrapping the arguments into an anonymous object whose property
        /// names become the JSON keys, the same keys SimpliroutePositionDto uses. Returns true only
        /// for HTTP 200.
        /// </summary>
        public bool SendPosition(string vehicleId, double latitude, double longitude, DateTime positionDateTime, string providerName)
        {
            try
            {
                var clientoptions = new RestClientOptions(positionUrl);
                var client = new RestClient(clientoptions);
                var request = new RestRequest();
                request.Method = Method.Put;
                request.RequestFormat = DataFormat.Json;

                request.AddHeader("Authorization", $"ApiKey {this.apiKey}");

                // positionDateTime is converted with ToUtc for the E_SOUTH_AMERICA_STANDARD_TIME
                // zone. Z is not a .NET format specifier, so it is appended literally; a converted
                // time of 14:05:09 is sent ending in "14:05:09Z".
                var json = JsonConvert.SerializeObject(new
                {
                    vehicleId,
                    latitude,
                    longitude,
                    timestamp = positionDateTime.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("yyyy-MM-dd HH:mm:ssZ"),
                    providerName,
                });
                // The body passed here is the already serialized JSON string.
                request.AddJsonBody(json);

                var response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Thrown inside the try, so the catch below logs it and the method returns
                    // false; the caller never receives this exception.
                    throw new Exception("[Simpliroute] ApiKey inválida!");
                }
                else if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage($"[Simpliroute] Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return false;
            }
        }

        /// <summary>
        /// Batch variant of SendPosition that serializes the whole list as one JSON array in a
        /// single PUT. Timestamp is sent exactly as the caller set it, because no conversion
        /// happens here. An empty list is still sent, as "[]".
        /// </summary>
        public bool SendPositions(List<SimpliroutePositionDto> positions)
        {
            try
            {
                var clientoptions = new RestClientOptions(positionUrl);
                var client = new RestClient(clientoptions);
                var request = new RestRequest();
                request.Method = Method.Put;
                request.RequestFormat = DataFormat.Json;

                request.AddHeader("Authorization", $"ApiKey {this.apiKey}");

                var json = JsonConvert.SerializeObject(positions);
                request.AddJsonBody(json);

                var response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // As in SendPosition, this is caught below, logged, and turned into false.
                    throw new Exception("[Simpliroute] ApiKey inválida!");
                }
                else if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage($"[Simpliroute] Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return false;
            }
        }

        /// <summary>
        /// JSON shape of one vehicle; Id is kept as a string.
        /// </summary>
        public class Vehicle
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }
        }

        /// <summary>
        /// Element type for SendPositions. Its JSON keys match the anonymous object built in
        /// SendPosition, so both methods send the same record shape.
        /// </summary>
        public class SimpliroutePositionDto
        {
            [JsonProperty("vehicleId")]
            public string VehicleId { get; set; }

            [JsonProperty("latitude")]
            public double Latitude { get; set; }

            [JsonProperty("longitude")]
            public double Longitude { get; set; }

            /// <summary>
            /// Plain string; SendPosition produces it in the "yyyy-MM-dd HH:mm:ssZ" layout, while
            /// for SendPositions the caller must supply it.
            /// </summary>
            [JsonProperty("timestamp")]
            public string Timestamp { get; set; }

            [JsonProperty("providerName")]
            public string ProviderName { get; set; }
        }

        /// <summary>
        /// Route record built from the vehicle, plan, start and end points, driver and visit ids;
        /// dates and times are kept as raw strings.
        /// </summary>
        public class SimplirouteRouteDto
        {
            [JsonProperty("vehicle")]
            public Vehicle Vehicle { get; set; }

            [JsonProperty("plan")]
            public Plan Plan { get; set; }

            [JsonProperty("timestamp")]
            public string Timestamp { get; set; }

            [JsonProperty("route_start")]
            public RouteStart RouteStart { get; set; }

            [JsonProperty("route_end")]
            public RouteEnd RouteEnd { get; set; }

            [JsonProperty("planned_date")]
            public string PlannedDate { get; set; }

            /// <summary>
            /// Visit ids are integers, unlike the string ids of routes, vehicles and plans.
            /// </summary>
            [JsonProperty("visit_ids")]
            public List<int> VisitIds { get; set; }

            [JsonProperty("driver")]
            public Driver Driver { get; set; }

            [JsonProperty("id")]
            public string Id { get; set; }
        }

        public class Plan
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }
        }

        /// <summary>
        /// Coordinates are doubles and times are raw strings; RouteEnd mirrors this layout for the
        /// end of the route.
        /// </summary>
        public class RouteStart
        {
            [JsonProperty("lat")]
            public double Lat { get; set; }

            [JsonProperty("lon")]
            public double Lon { get; set; }

            [JsonProperty("start_time")]
            public string StartTime { get; set; }

            [JsonProperty("estimated_time_start")]
            public string EstimatedTimeStart { get; set; }

            [JsonProperty("address")]
            public string Address { get; set; }
        }

        public class RouteEnd
        {
            [JsonProperty("lat")]
            public double Lat { get; set; }

            [JsonProperty("lon")]
            public double Lon { get; set; }

            [JsonProperty("end_time")]
            public string EndTime { get; set; }

            [JsonProperty("estimated_time_end")]
            public string EstimatedTimeEnd { get; set; }

            [JsonProperty("address")]
            public string Address { get; set; }
        }

        /// <summary>
        /// Id deserializes as int, so a non-numeric id in the response makes deserialization throw,
        /// which GetRequest turns into null.
        /// </summary>
        public class Driver
        {
            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }
        }
    }
}
