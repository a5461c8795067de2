/*
 * MongoDB document for one login packet sent by a device identified by its Imei. It holds the
 * login code, the timestamp, the position, the signal strength, the firmware strings, the SIM Ccid
 * and optional network data.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System;

namespace _torveRen.Common.Domain
{
    public class PackageLogin
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonIgnoreIfNull]
        public long Imei { get; set; }
        [BsonIgnoreIfNull]
        public EnumBelbeVikLoginCode LoginCode { get; set; }
        [BsonIgnoreIfNull]
        public DateTime DateTime { get; set; }
        [BsonIgnoreIfNull]
        public LatLngData Position { get; set; }
        [BsonIgnoreIfNull]
        public short Rssi { get; set; }
        [BsonIgnoreIfNull]
        public string Firmware { get; set; }
        [BsonIgnoreIfNull]
        public string GsmFirmware { get; set; }
        [BsonIgnoreIfNull]
        public string Ccid { get; set; }
        /// <summary>
        /// Network and NetworkStrength are nullable, so when they are unset BsonIgnoreIfNull leaves
        /// them out of the stored document.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumNetwork? Network { get; set; }
        [BsonIgnoreIfNull]
        public short? NetworkStrength { get; set; }
    }
}
