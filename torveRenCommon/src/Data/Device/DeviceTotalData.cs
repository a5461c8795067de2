/*
 * Per-user device counts read from a MongoDB result that holds the user id in _id, with separate
 * 64-bit totals for all, test and read-only devices.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device
{
    public class DeviceTotalData
    {
        [BsonElement("_id")]
        public ObjectId UserId { get; set; }

        [BsonElement("NumberOfDevices")]
        public Int64 NumberOfDevices { get; set; }

        [BsonElement("NumberOfDevicesInTest")]
        public Int64 NumberOfDevicesInTest { get; set; }

        [BsonElement("NumberOfDevicesReadOnly")]
        public Int64 NumberOfDevicesReadOnly { get; set; }
    }
}
