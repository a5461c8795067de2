/*
 * Maps a stored alarm history record whose data element keeps the device message as a raw JSON
 * string and parses that string on demand into a typed message with nested details. The lowercase
 * storage element names differ from the property names. The JSON property names follow the
 * camel-case keys of the message.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class alarm_his
    {
        [BsonId]
        public ObjectId Id { get; set; }
        /// <summary>
        /// Held as text here, while the parsed details carry the alert type as an integer.
        /// </summary>
        [BsonElement("alerttype")]
        public string AlertType { get; set; }
        [BsonElement("data")]
        public string Data { get; set; }
        [BsonElement("gatetime")]
        public DateTime GateTime { get; set; }
        [BsonElement("deviceimei")]
        public string DeviceImei { get; set; }
        [BsonElement("expireTime")]
        public DateTime ExpireTime{ get; set; }

        /// <summary>
        /// Deserializes Data anew on every call, so each call returns a separate object. Invalid
        /// JSON makes JsonConvert throw, and a Data of null is rejected by DeserializeObject.
        /// </summary>
        public JimiJC400AlarmMessage GetAlarmMessage()
        {
            return JsonConvert.DeserializeObject<JimiJC400AlarmMessage>(this.Data);
        }

    }
    public class JimiJC400AlarmMessage
    {
        [JsonProperty("gateTime")]
        public DateTime GateTime { get; set; }

        [JsonProperty("imei")]
        public string Imei { get; set; }
        [JsonProperty("msg")]
        public JimiJC400AlarmMessageDetails AlarmMessageDetails { get; set; }
        [JsonProperty("msgClass")]
        public int MsgClass { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
    public class JimiJC400AlarmMessageDetails
    {

        [JsonProperty("alertType")]
        public int AlertType { get; set; }
        [JsonProperty("deviceImei")]
        public string DeviceImei { get; set; }
        [JsonProperty("gpsNum")]
        public int GpsNum { get; set; }
        [JsonProperty("file")]
        public string File { get; set; }
        /// <summary>
        /// Nullable, so a missing or null gpsSpeed stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("gpsSpeed")]
        public double? GpsSpeed { get; set; }

        /// <summary>
        /// Not nullable, so an absent lat or lng is left at 0 rather than null.
        /// </summary>
        [JsonProperty("lat")]
        public double Lat { get; set; }
        [JsonProperty("lng")]
        public double Lng { get; set; }
        /// <summary>
        /// Nullable, so a message without a version keeps null.
        /// </summary>
        [JsonProperty("version")]
        public int? Version { get; set; }
        [JsonProperty("voltage")]
        public double Voltage { get; set; }
    }
}
