/*
 * Holds only a string id and a DateTime for a GPS record.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceGpsCleanupData
    {
        public string Id { get; set; }

        public DateTime DateTime { get; set; }
    }
}
