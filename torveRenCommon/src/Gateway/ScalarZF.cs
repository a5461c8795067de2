using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace _torveRen.Common.Gateway
{
    public class ScalarZF
    {
        private string tokenSensor;
        private string tokenAlarm;
        private readonly string userName;
        private readonly string password;
        private readonly string audience;
        public Exception Exception { get; set; }
        private readonly List<string> assetIds;

        public ScalarZF(string userName, string password, string tokenAlarm, string tokenSensor)
        {
            this.userName = userName;
            this.password = password;
            this.tokenAlarm = tokenAlarm;
            this.tokenSensor = tokenSensor;
        }

        /// <summary>
        /// Never throws. A 401 on either audience sets Exception and stops. Any other failure is
        /// only logged and leaves Exception as it was.
        /// </summary>
        public void Authenticate()
        {
            try
            {
                var client = new RestClient("https://auth.api.eu1.scalar.zf.com/v1/integrators/token");
                var alarmRequest = new RestRequest();
                alarmRequest.Method = global::RestSharp.Method.Post;
                //alarm
                alarmRequest.AddBody(new { client_id = userName, client_secret = password, audience = "SEMAPI" });
                var alarmResponse = client.Execute(alarmRequest);
                if (alarmResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.Exception = new System.Exception("Usuário e Senha incorreta.");
                    Logger.CaptureMessage("[ZF] Erro ao identificar usuário", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return;
                }
                var alarmToken = JsonConvert.DeserializeObject<ZFAuthReturnData>(alarmResponse.Content);
                this.tokenAlarm = alarmToken.Token;

                var alarmRequest2 = new RestRequest();
                alarmRequest2.Method = global::RestSharp.Method.Post;
                alarmRequest2.AddBody(new { client_id = userName, client_secret = password, audience = "ACRAPI" });
                var alarmResponse2 = client.Execute(alarmRequest2);
                if (alarmResponse2.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.Exception = new System.Exception("Usuário e Senha incorreta.");
                    Logger.CaptureMessage("[ZF] Erro ao identificar usuário", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return;
                }
                var alarmToken2 = JsonConvert.DeserializeObject<ZFAuthReturnData>(alarmResponse2.Content);
                this.tokenSensor = alarmToken2.Token;
            }
            catch (Exception e)
            {

                Logger.CaptureException(e, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            }
        }

        /// <summary>
        /// Returns one AlarmResponse per page, or null if any page fails. Pages already fetched are
        /// discarded in that case.
        /// </summary>
        public List<AlarmResponse> GetAlarms(DateTime createdSince, List<string> assetsIds, string after = null)
        {
            try
            {
                var client = new RestClient("https://alarms.api.eu1.scalar.zf.com/v1/alarms");
                List<AlarmResponse> response = new List<AlarmResponse>();

                do
                {
                    var request = new RestRequest();
                    request.Method = global::RestSharp.Method.Get;
                    request.AddHeader("Authorization", $"Bearer {this.tokenAlarm}");
                    // Sent without an offset, so createdSince is passed in whatever zone the
                    // caller's DateTime uses.
                    request.AddParameter("createdSince", createdSince.ToString("yyyy-MM-ddTHH:mm:ss"), ParameterType.QueryString);
                    // Each asset adds a repeated assetIds query parameter. An empty list sends
                    // none.
                    foreach (var assetsId in assetsIds)
                    {
                        request.AddParameter("assetIds", assetsId, ParameterType.QueryString);
                    }
                    request.AddParameter("limit", 1000, ParameterType.QueryString);
                    if (!string.IsNullOrEmpty(after))
                    {
                        request.AddParameter("after", after, ParameterType.QueryString);
                    }
                    var res = client.Execute(request);
                    // Only 403 triggers one re-authentication and retry. Other error statuses fall
                    // through to deserialization.
                    if (res.StatusCode == HttpStatusCode.Forbidden)
                    {
                        Authenticate();
                        request.AddOrUpdateHeader("Authorization", "Bearer " + tokenAlarm);
                        res = client.Execute(request);
                        if (res.StatusCode == HttpStatusCode.Forbidden)
                        {
                            Logger.CaptureMessage("[Scalar ZF] Erro ao identificar usuário", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                            return null;
                        }
                    }
                    // Empty or null content makes DeserializeObject return null or throw. Either
                    // way the catch returns null for the whole call.
                    var alarmResponse = JsonConvert.DeserializeObject<AlarmResponse>(res.Content);
                    response.Add(alarmResponse);
                    // Paging stops once the service stops returning a next cursor.
                    after = alarmResponse.Metadata?.Pagination?.NextCursor;
                } while (after is not null);
                
                
                return response;
            }
            catch (Exception e)
            {

                Logger.CaptureException(e, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }

        /// <summary>
        /// Unlike alarms, the feed keeps polling while a page still returns items, even when there
        /// is no cursor. It ends only when both the cursor and the items are empty.
        /// </summary>
        public List<SensorResponse> GetSensors(string after = null)
        {
            try
            {
                var client = new RestClient("https://sensor.api.eu1.scalar.zf.com/v1/sensors/feed");
                List<SensorResponse> sensorResponses = new List<SensorResponse>();
                List<SensorItem> items = new List<SensorItem>();

                do
                {
                    var request = new RestRequest();
                    request.Method = global::RestSharp.Method.Get;
                    request.AddHeader("Authorization", "Bearer " + this.tokenSensor);
                    request.AddHeader("content-type", "application/x-www-form-urlencoded");
                    request.AddParameter("subscriptionId", "YOUR_SUBSCRIPTION_ID", ParameterType.QueryString);
                    request.AddParameter("limit", 2000, ParameterType.QueryString);
                    if (!string.IsNullOrEmpty(after))
                    {
                        request.AddParameter("after", after, ParameterType.QueryString);
                    }
                    var res = client.Execute(request);
                    if (res.StatusCode == HttpStatusCode.Forbidden)
                    {
                        this.Authenticate();
                        request.AddOrUpdateHeader("Authorization", "Bearer " + this.tokenSensor);
                        res = client.Execute(request);
                        if (res.StatusCode == HttpStatusCode.Forbidden)
                        {
                            Logger.CaptureMessage("[Scalar ZF] Erro ao identificar usuário", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                            return null;
                        }
                    }
                    SensorResponse obj = JsonConvert.DeserializeObject<SensorResponse>(res.Content);
                    sensorResponses.Add(obj);
                    after = obj.Metadata?.Pagination?.NextCursor;
                    // A null Items list counts as empty in the condition below, through the ?.
                    // operator.
                    items = obj.Items;
                } while (after is not null || items?.Count > 0);

                return sensorResponses;
            }
            catch (Exception e)
            {

                Logger.CaptureException(e, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }

        /// <summary>
        /// Returns one SensorResponse per page, or null on any failure or on a second 403.
        /// </summary>
        public List<SensorResponse> GetSensorsByTime(DateTime start, DateTime end, string after = null)
        {
            try
            {
                var client = new RestClient("https://sensor.api.eu1.scalar.zf.com/v1/sensors/history");
                List<SensorResponse> sensorResponses = new List<SensorResponse>();
                List<SensorItem> items = new List<SensorItem>();

                do
                {
                    var request = new RestRequest();
                    request.Method = global::RestSharp.Method.Get;
                    request.AddHeader("Authorization", "Bearer " + this.tokenSensor);
                    request.AddParameter("sensorIds", "heading,satCount,position,axleLoad,mileage,gnssSpeed,tirePressure,tireTemperature,wheelSpeed,tirePressureStatus", ParameterType.QueryString);
                    request.AddParameter("assetIds", "04f6b3a7-804f-4893-a8d1-a2d918c080b5", ParameterType.QueryString);
                    request.AddParameter("limit", 2000, ParameterType.QueryString);
                    // 'Z' is not a format specifier, so it is copied literally. Callers must pass
                    // UTC values for the suffix to be true.
                    request.AddParameter("registeredOnStart", start.ToString("yyyy-MM-ddTHH:mm:ssZ"), ParameterType.QueryString);
                    request.AddParameter("registeredOnEnd", end.ToString("yyyy-MM-ddTHH:mm:ssZ"), ParameterType.QueryString);
                    if (!string.IsNullOrEmpty(after))
                    {
                        request.AddParameter("after", after, ParameterType.QueryString);
                    }
                    var res = client.Execute(request);
                    if (res.StatusCode == HttpStatusCode.Forbidden)
                    {
                        this.Authenticate();
                        request.AddOrUpdateHeader("Authorization", "Bearer " + this.tokenSensor);
                        res = client.Execute(request);
                        if (res.StatusCode == HttpStatusCode.Forbidden)
                        {
                            Logger.CaptureMessage("[Scalar ZF] Erro ao identificar usuário", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                            return null;
                        }
                    }
                    SensorResponse obj = JsonConvert.DeserializeObject<SensorResponse>(res.Content);
                    // A null body ends paging instead of throwing, so the pages gathered so far
                    // are still returned.
                    if (obj != null)
                    {
                        sensorResponses.Add(obj);
                        after = obj?.Metadata?.Pagination?.NextCursor;
                        items = obj.Items;
                    }
                    else
                    {
                        after = null;
                        items = new List<SensorItem>();
                    }
                } while (after is not null && items.Count > 0);

                return sensorResponses;
            }
            catch (Exception e)
            {

                Logger.CaptureException(e, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }


    }

    /// <summary>
    /// Token payload from the Scalar auth endpoint.
    /// </summary>
    public class ZFAuthReturnData
    {
        [JsonProperty("accessToken")]
        public string Token { get; set; }
        [JsonProperty("expiresIn")]
        public long Expires { get; set; }
        [JsonIgnore]
        public DateTime ExpiresTime { get => DateTimeUtil.ToLocal(DateTimeUtil.FromUnixTimestamp(this.Expires, false), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
    }

}
