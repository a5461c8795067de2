/*
 * Holds one dashboard event entry: an integer event type, its date and an integer value.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceEventDashboardData
    {
        public int Type { get; set; }
        public DateTime Date { get; set; }
        public int Value { get; set; }
    }
}
