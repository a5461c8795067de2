/*
 * Maps a MongoDB result whose _id is the device id and whose values array holds that device's
 * temperature report entries.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportTemperatureData
    {
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("values")]
        public List<DeviceReportTempratureData> Data { get; set; }
    }
}
