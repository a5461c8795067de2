/*
 * Maps one stored position record per document, with each property bound to an element name
 * through BsonElement. The C# names can change freely, but the element strings must match the
 * stored data. No field is marked required or ignored-if-null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class gps_his
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonElement("acc")]
        public int Acc { get; set; }

        [BsonElement("altitude")]
        public int Altitude { get; set; }

        [BsonElement("mnc")]
        public int Mnc { get; set; }

        [BsonElement("gpsspeed")]
        public int GpsSpeed { get; set; }

        [BsonElement("distance")]
        public int Distance { get; set; }

        [BsonElement("gpsmode")]
        public int GpsMode { get; set; }

        [BsonElement("logintimes")]
        public int LoginTimes { get; set; }

        [BsonElement("ci")]
        public int Ci { get; set; }

        /// <summary>
        /// Kept as a string; it is the only text identifier here and an element shared with hb_his.
        /// </summary>
        [BsonElement("deviceimei")]
        public string DeviceImei { get; set; }

        [BsonElement("latitude")]
        public double Latitude { get; set; }

        [BsonElement("extensionmodule")]
        public string ExtensionModule { get; set; }

        [BsonElement("postmethod")]
        public int PostMethod { get; set; }

        [BsonElement("mcc")]
        public int Mcc { get; set; }

        [BsonElement("overspeed")]
        public int Overspeed { get; set; }

        [BsonElement("lac")]
        public int Lac { get; set; }

        [BsonElement("satellitenum")]
        public int SatelliteNum { get; set; }

        [BsonElement("batterypowerval")]
        public double BatteryPowerVal { get; set; }

        /// <summary>
        /// GateTime and GpsTime have no DateTimeOptions, so the driver's default DateTime handling
        /// applies, unlike the explicitly UTC fields in GeoFence and Holiday.
        /// </summary>
        [BsonElement("gatetime")]
        public DateTime GateTime { get; set; }

        [BsonElement("posttype")]
        public string PostType { get; set; }

        [BsonElement("gpstime")]
        public DateTime GpsTime { get; set; }

        [BsonElement("invalid_coordinate")]
        public double InvalidCoordinate { get; set; }

        [BsonElement("longitude")]
        public double Longitude { get; set; }

        [BsonElement("direction")]
        public int Direction { get; set; }

        [BsonElement("status")]
        public int Status { get; set; }

        /// <summary>
        /// The element is "expireTime" in camelCase, not all lowercase like the others, so it must
        /// be written exactly that way.
        /// </summary>
        [BsonElement("expireTime")]
        public DateTime ExpireTime { get; set; }
    }
}
