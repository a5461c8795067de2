/*
 * Maps another per-device record with BsonElement names and shares deviceimei, acc, gatetime and
 * expireTime with gps_his; the status readings are plain ints whose codes are not interpreted
 * here.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class hb_his
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonElement("acc")]
        public int Acc { get; set; }

        [BsonElement("fortifystatus")]
        public int FortifyStatus { get; set; }

        [BsonElement("deviceimei")]
        public string DeviceImei { get; set; }

        [BsonElement("powerlevel")]
        public int PowerLevel { get; set; }

        [BsonElement("powerstatus")]
        public int PowerStatus { get; set; }

        [BsonElement("gpsstatus")]
        public int GpsStatus { get; set; }

        [BsonElement("gsmsign")]
        public int GsmSign { get; set; }

        [BsonElement("deviceinfo")]
        public int DeviceInfo { get; set; }

        /// <summary>
        /// The property name follows the element's spelling; only the element string decides which
        /// stored values load.
        /// </summary>
        [BsonElement("oilelestatus")]
        public int OileleStatus { get; set; }

        [BsonElement("gatetime")]
        public DateTime GateTime { get; set; }

        [BsonElement("expireTime")]
        public DateTime ExpireTime { get; set; }
    }
}
