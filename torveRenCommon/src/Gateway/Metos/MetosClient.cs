/*
 * Fetches the station list from the Metos web API and maps the JSON reply onto a tree of plain
 * classes. The constructor builds one MetosHttpHandler with the public and private keys, and
 * GetAll puts that same handler under a new HttpClient on each call, so every request passes
 * through it. GetAll sends a GET for the stations, reads the body as text and hands it to
 * Json.NET, which fills Station and its nested types by the names in the JsonProperty attributes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway.Metos
{
    public class MetosClient
    {
        /// <summary>
        /// Holds the key pair and the base address, and is shared by every HttpClient that GetAll
        /// creates.
        /// </summary>
        private readonly MetosHttpHandler _httpHandler;

        /// <summary>
        /// Wraps a plain HttpClientHandler and sets the key pair once, for all requests this
        /// instance makes.
        /// </summary>
        public MetosClient()
        {
            _httpHandler = new MetosHttpHandler(new HttpClientHandler())
            {
                PublicKey = "YOUR_METOS_PUBLIC_KEY",
                PrivateKey = "YOUR_METOS_PRIVATE_KEY"
            };
        }

        /// <summary>
        /// The result is whatever Json.NET makes of the body. The top level of the JSON must be an
        /// array to bind to IEnumerable&lt;Station&gt;, and an object there makes Json.NET throw.
        /// </summary>
        public async Task<IEnumerable<Station>> GetAll()
        {
            // BaseAddress comes from the handler, so the relative path below is resolved against
            // ApiUri.
            var client = new HttpClient(_httpHandler)
            {
                BaseAddress = _httpHandler.ApiUri,
                DefaultRequestHeaders =
                {
                    Accept = {new MediaTypeWithQualityHeaderValue("application/json")}
                }
            };

            // The leading slash makes the path resolve from the root of ApiUri's host, so any path
            // segments in ApiUri are replaced, not extended.
            var res = await client.GetAsync("/user/stations");
            var jsonResponse = await res.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<IEnumerable<Station>>(jsonResponse);
        }
    }

    /// <summary>
    /// One element of the reply array. A key that is missing from the JSON leaves the property at
    /// its default of null, 0 or false.
    /// </summary>
    public class Station
    {
        [JsonProperty("name")]
        public Name Name { get; set; }

        [JsonProperty("rights")]
        public string Rights { get; set; }

        [JsonProperty("info")]
        public Info Info { get; set; }

        [JsonProperty("dates")]
        public Dates Dates { get; set; }

        [JsonProperty("position")]
        public Position Position { get; set; }

        [JsonProperty("config")]
        public Config Config { get; set; }

        [JsonProperty("metadata")]
        public Metadata Metadata { get; set; }

        [JsonProperty("meta")]
        public Meta Meta { get; set; }

        [JsonProperty("networking")]
        public Networking Networking { get; set; }

        [JsonProperty("warnings")]
        public Warnings Warnings { get; set; }

        [JsonProperty("flags")]
        public Flags Flags { get; set; }

        [JsonProperty("licenses")]
        public bool Licenses { get; set; }
    }

    public class Name
    {
        [JsonProperty("original")]
        public string Original { get; set; }

        [JsonProperty("custom")]
        public string Custom { get; set; }
    }

    public class Info
    {
        [JsonProperty("device_id")]
        public int DeviceID { get; set; }

        [JsonProperty("device_name")]
        public string DeviceName { get; set; }

        [JsonProperty("uid")]
        public string Uid { get; set; }

        [JsonProperty("firmware")]
        public string Firmware { get; set; }

        [JsonProperty("hardware")]
        public string Hardware { get; set; }

        [JsonProperty("programmed")]
        public string Programmed { get; set; }

        [JsonProperty("apn_table")]
        public int ApnTable { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Kept as text rather than DateTime values, so parsing them is up to the caller.
    /// </summary>
    public class Dates
    {
        [JsonProperty("min_date")]
        public string MinDate { get; set; }

        [JsonProperty("max_date")]
        public string MaxDate { get; set; }

        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("last_communication")]
        public string LastCommunication { get; set; }
    }

    public class Position
    {
        [JsonProperty("geo")]
        public Geo Geo { get; set; }

        [JsonProperty("altitude")]
        public float Altitude { get; set; }
    }

    public class Geo
    {
        /// <summary>
        /// Holds the array as sent. Its length and what each position means are not checked here.
        /// </summary>
        [JsonProperty("coordinates")]
        public float[] Coordinates { get; set; }
    }

    /// <summary>
    /// Every member is a value type or string. A missing key leaves 0 or false, but an explicit
    /// JSON null on an int, bool or float member makes Json.NET throw, which fails the whole GetAll
    /// call.
    /// </summary>
    public class Config
    {
        [JsonProperty("timezone_offset")]
        public int TimezoneOffset { get; set; }

        [JsonProperty("dst")]
        public bool Dst { get; set; }

        [JsonProperty("precision_reduction")]
        public float PrecisionReduction { get; set; }

        [JsonProperty("scheduler")]
        public int Scheduler { get; set; }

        [JsonProperty("schedulerOld")]
        public string SchedulerOld { get; set; }

        [JsonProperty("fixed_transfer_interval")]
        public int FixedTransferInterval { get; set; }

        [JsonProperty("rain_monitor")]
        public int RainMonitor { get; set; }

        [JsonProperty("water_level_monitor")]
        public int WaterLevelMonitor { get; set; }

        [JsonProperty("data_interval")]
        public int DataInterval { get; set; }

        [JsonProperty("activity_mode")]
        public int ActivityMode { get; set; }

        [JsonProperty("measuring_interval")]
        public int MeasuringInterval { get; set; }

        [JsonProperty("logging_interval")]
        public int LoggingInterval { get; set; }

        [JsonProperty("x_min_transfer_interval")]
        public bool XMinTransferInterval { get; set; }

        [JsonProperty("emergency_sms_number")]
        public string EmergencySmsNumber { get; set; }
    }

    public class Metadata
    {
        [JsonProperty("last_battery")]
        public string LastBattery { get; set; }
    }

    /// <summary>
    /// Rain7d, Rain48H and Rain24H each bind to their own JSON object of the Rain shape. A missing
    /// one stays null, so callers must check it before reading Sum or Vals.
    /// </summary>
    public class Meta
    {
        [JsonProperty("time")]
        public int Time { get; set; }

        [JsonProperty("solarRadiation")]
        public int SolarRadiation { get; set; }

        [JsonProperty("solarPanel")]
        public int SolarPanel { get; set; }

        [JsonProperty("battery")]
        public int Battery { get; set; }

        [JsonProperty("airTemp")]
        public float AirTemp { get; set; }

        [JsonProperty("rh")]
        public float Rh { get; set; }

        [JsonProperty("rain7d")]
        public Rain Rain7d { get; set; }

        [JsonProperty("rain48h")]
        public Rain Rain48H { get; set; }

        [JsonProperty("rain24h")]
        public Rain Rain24H { get; set; }
    }

    public class Rain
    {
        [JsonProperty("vals")]
        public float[] Vals { get; set; }

        /// <summary>
        /// Read from the JSON as sent, not computed from Vals, so the two are never compared here.
        /// </summary>
        [JsonProperty("sum")]
        public float Sum { get; set; }
    }

    public class Networking
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("mcc")]
        public string Mcc { get; set; }

        [JsonProperty("mnc")]
        public string Mnc { get; set; }

        [JsonProperty("mcc_sim")]
        public string MccSim { get; set; }

        [JsonProperty("mnc_sim")]
        public string MncSim { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("apn")]
        public string Apn { get; set; }

        /// <summary>
        /// Json.NET matches this attribute text against the JSON key, so it has to follow the key
        /// the service sends, whatever the property is called.
        /// </summary>
        [JsonProperty("usernme")]
        public string Usernme { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("simid")]
        public string Simid { get; set; }

        [JsonProperty("rssi_pct")]
        public string RssiPct { get; set; }

        [JsonProperty("imei")]
        public string Imei { get; set; }

        [JsonProperty("modem")]
        public Modem Modem { get; set; }

        [JsonProperty("provider")]
        public string Provider { get; set; }

        [JsonProperty("provider_sim")]
        public string ProviderSim { get; set; }

        [JsonProperty("ssid")]
        public string Ssid { get; set; }

        [JsonProperty("meid")]
        public string MeId { get; set; }
    }

    public class Modem
    {
        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("fwversion")]
        public string FwVersion { get; set; }
    }

    public class Warnings
    {
        /// <summary>
        /// Typed as object, so Json.NET fills each element with its generic token types for nested
        /// objects and arrays, or with plain values for primitives. Callers must check the runtime
        /// type of each element.
        /// </summary>
        [JsonProperty("sensors")]
        public object[] Sensors { get; set; }

        [JsonProperty("sms_numbers")]
        public object[] SmsNumbers { get; set; }
    }

    public class Flags
    {
        [JsonProperty("imeteopro")]
        public bool Imeteopro { get; set; }
    }
}
