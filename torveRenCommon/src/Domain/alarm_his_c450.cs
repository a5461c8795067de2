/*
 * Maps a stored alarm history record in the same way as the other history type. It adds an alarm
 * time element and parses its raw JSON data into a message whose details carry many optional alarm
 * fields. Most detail fields are nullable, so keys missing from a message stay null. The alarm
 * time, alert type, coordinates and device IMEI are not nullable, so those numbers fall back to 0
 * and the time to the default DateTime when their keys are absent.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class alarm_his_c450
    {
        [BsonId]
        public ObjectId Id { get; set; }
        /// <summary>
        /// Held as text, while the parsed details carry the alert type as an integer.
        /// </summary>
        [BsonElement("alerttype")]
        public string AlertType { get; set; }
        [BsonElement("data")]
        public string Data { get; set; }
        [BsonElement("gatetime")]
        public DateTime GateTime { get; set; }
        /// <summary>
        /// Kept beside GateTime, so the moment of the alarm and the gateway time can both be read
        /// without parsing Data.
        /// </summary>
        [BsonElement("alarmtime")]
        public DateTime AlarmTime { get; set; }
        [BsonElement("deviceimei")]
        public string DeviceImei { get; set; }
        [BsonElement("expireTime")]
        public DateTime ExpireTime{ get; set; }

        /// <summary>
        /// Parses Data on every call with no caching, so callers needing several fields should keep
        /// the result. Invalid JSON makes JsonConvert throw, and a Data of null is rejected by
        /// DeserializeObject.
        /// </summary>
        public JimiAlarmMessage GetAlarmMessage()
        {
            return JsonConvert.DeserializeObject<JimiAlarmMessage>(this.Data);
        }

    }
    public class JimiAlarmMessage
    {
        [JsonProperty("gateTime")]
        public DateTime GateTime { get; set; }

        [JsonProperty("imei")]
        public string Imei { get; set; }
        [JsonProperty("msg")]
        public JimiAlarmMessageDetails AlarmMessageDetails { get; set; }
        [JsonProperty("msgClass")]
        public int MsgClass { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
    public class JimiAlarmMessageDetails
    {

        [JsonProperty("alarmId")]
        public int? AlarmId { get; set; }

        [JsonProperty("alarmSerialNo")]
        public int? AlarmSerialNo { get; set; }

        /// <summary>
        /// Not nullable, unlike the identifiers around it: a message without alarmTime gets the
        /// default DateTime value.
        /// </summary>
        [JsonProperty("alarmTime")]
        public DateTime AlarmTime { get; set; }

        [JsonProperty("alarmLevel")]
        public int? AlarmLevel { get; set; }

        /// <summary>
        /// Not nullable: an absent alertType becomes 0, which cannot be told apart from an explicit
        /// 0.
        /// </summary>
        [JsonProperty("alertType")]
        public int AlertType { get; set; }

        [JsonProperty("alarmType")]
        public int? AlarmType { get; set; }

        [JsonProperty("deviceImei")]
        public string DeviceImei { get; set; }

        /// <summary>
        /// GPS speed and vehicle speed are kept as separate optional readings, and either one may
        /// be null.
        /// </summary>
        [JsonProperty("gpsSpeed")]
        public double? GpsSpeed { get; set; }

        [JsonProperty("carSpeed")]
        public double? CarSpeed { get; set; }

        [JsonProperty("carStatus")]
        public int? CarStatus { get; set; }

        /// <summary>
        /// Not nullable, so a message without coordinates yields 0 for latitude and longitude.
        /// </summary>
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }

        [JsonProperty("storageFaultChannel")]
        public int? StorageFaultChannel { get; set; }

        /// <summary>
        /// The only free-text field among the details besides the IMEI.
        /// </summary>
        [JsonProperty("alarmLabel")]
        public string AlarmLabel { get; set; }

        [JsonProperty("altitude")]
        public double? Altitude { get; set; }

        [JsonProperty("frontCarSpeed")]
        public double? FrontCarSpeed { get; set; }

        [JsonProperty("frontDistance")]
        public double? FrontDistance { get; set; }

        [JsonProperty("offtrackType")]
        public int? OfftrackType { get; set; }

        [JsonProperty("roadType")]
        public int? RoadType { get; set; }

        [JsonProperty("fatigueLevel")]
        public int? FatigueLevel { get; set; }

        [JsonProperty("standardAlarmValue")]
        public int? StandardAlarmValue { get; set; }
    }
}
