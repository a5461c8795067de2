/*
 * Extension helpers read a message's coordinates, taking the telemetry value first, then the GPS
 * value, and 0 when neither is available.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public static class DeviceMessageNewExtensions
    {
        public static double GetLat(this DeviceMessageNew message) => message.Telemetry?.Latitude ?? message.Gps?.Latitude ?? 0;

        public static double GetLng(this DeviceMessageNew message) => message.Telemetry?.Longitude ?? message.Gps?.Longitude ?? 0;
    }
}
