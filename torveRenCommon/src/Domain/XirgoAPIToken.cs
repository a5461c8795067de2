/*
 * Keeps a stored API token in MongoDB and defines JSON shapes read with Newtonsoft. DeviceResults
 * wraps a list of DeviceInfo, each split into settings (IMEI, configuration, firmware, hardware)
 * and information (firmware and configuration update progress, activity, ICCID). TokenInfo and
 * TemplatesInfo are separate responses. JsonProperty names bind the lowercase and snake_case JSON
 * keys to these properties.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class XirgoAPIToken
    {

        /// <summary>
        /// BsonId maps ID to _id despite its uppercase spelling, and Token is the only other field
        /// stored.
        /// </summary>
        [BsonId]
        public ObjectId ID { get; set; }
        [BsonRequired]
        public string Token { get; set; }

    }

    public class DeviceResults
    { 
        /// <summary>
        /// If the JSON has no results key, Results stays null rather than empty, so code iterating
        /// it must check first.
        /// </summary>
        [JsonProperty("results")]
        public List<DeviceInfo> Results { get; set; }
    }

    public class DeviceInfo
    {
        [JsonProperty("settings")]
        public DeviceSettings Settings { get; set; }
        [JsonProperty("information")]
        public DeviceInformation Information { get; set; }
    }

    public class DeviceSettings
    {
        [JsonProperty("imei")]
        public string Imei { get; set; }
        /// <summary>
        /// The property and type are spelled Confguration while the JSON key is configuration;
        /// JsonProperty is what links them.
        /// </summary>
        [JsonProperty("configuration")]
        public Confguration Confguration { get; set; }
        [JsonProperty("firmware")]
        public Firmware Firmware { get; set; }
        [JsonProperty("hardware")]
        public Hardware Hardware { get; set; }
    }

    public class Hardware
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class Firmware
    {
        [JsonProperty("currentFirmwareName")]
        public string CurrentFirmwareName { get; set; }
        [JsonProperty("newFirmwareName")]
        public string NewFirmwareName { get; set; }
    }

    public class DeviceInformation
    {
        [JsonProperty("firmwareUpdate")]
        public FirmwareUpdate FirmwareUpdate { get; set; }
        [JsonProperty("configurationUpdate")]
        public ConfigurationUpdate ConfigurationUpdate { get; set; }
        [JsonProperty("activityUpdate")]
        public ActivityUpdate ActivityUpdate { get; set; }
        [JsonProperty("iccid")]
        public string Iccid { get; set; }
    }

    public class FirmwareUpdate
    {
        /// <summary>
        /// The progress and time fields are nullable, so a null or absent JSON value leaves them
        /// null instead of 0.
        /// </summary>
        [JsonProperty("firmwareUpdateProgress")]
        public double?  FirmwareUpdateProgress { get; set; }
        [JsonProperty("firmwareUpdateState")]
        public string FirmwareUpdateState { get; set; }
        [JsonProperty("lastFirmwareUpdateTime")]
        public int? LastFirmwareUpdateTime { get; set; }
    }

    public class ConfigurationUpdate
    {
        [JsonProperty("configUpdateProgress")]
        public double? ConfigUpdateProgress { get; set; }
        [JsonProperty("configUpdateState")]
        public string ConfigUpdateState { get; set; }
        [JsonProperty("lastConfigUpdateTime")]
        public int? LastConfigUpdateTime { get; set; }
    }

    public class ActivityUpdate
    {
        /// <summary>
        /// FirstActivity is read as text while LastActivity is read as int?, so the two cannot be
        /// compared without converting one.
        /// </summary>
        [JsonProperty("firstActivity")]
        public string FirstActivity { get; set; }
        [JsonProperty("lastActivity")]
        public int? LastActivity { get; set; }
    }

    public class Confguration
    {
        [JsonProperty("currentConfigName")]
        public string CurrentConfigName { get; set; }
        [JsonProperty("newConfigName")]
        public string NewConfigName { get; set; }
    }

    public class TokenInfo
    {
        [JsonProperty("access_token")]
        public string Access_token { get; set; }
        /// <summary>
        /// Expires_in is kept as a string, so any arithmetic on the token lifetime needs it parsed
        /// to a number first.
        /// </summary>
        [JsonProperty("expires_in")]
        public string Expires_in { get; set; }
        [JsonProperty("token_type")]
        public string Token_type { get; set; }
        [JsonProperty("scope")]
        public string Scope { get; set; }
    }

    public class TemplatesInfo
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
