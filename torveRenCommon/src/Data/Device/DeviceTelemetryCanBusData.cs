/*
 * Maps a MongoDB result whose _id is a device id and whose values array holds that device's CAN
 * bus telemetry items.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device
{
    public class DeviceTelemetryCanBusData
    {
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("values")]
        public List<DeviceTelemetryCanBusItem> Data { get; set; }
    }

}
