/*
 * One CAN bus telemetry sample with position, ignition and the DeviceCanBus payload; both of its
 * times are left out of Newtonsoft JSON output.
 */
using System;
using MongoDB.Bson;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Data.Device
{
    public class DeviceTelemetryCanBusItem
    {
        public ObjectId GpsId { get; set; }
        public int Ignition { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DeviceCanBus DeviceCanBus { get; set; }

        [JsonIgnore]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Also BsonIgnore, so the local time is never stored and is recomputed from CreationTime
        /// for the fixed zone on every read.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
