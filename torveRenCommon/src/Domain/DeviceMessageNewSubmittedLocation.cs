/*
 * Maps a minimal stored location record: an ObjectId key that serializes to JSON through
 * ObjectIdConverter, required latitude and longitude, and a creation time kept as UTC.
 */
using MongoDB.Bson;
using System;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.NewtonsoftConverter;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public sealed class DeviceMessageNewSubmittedLocation
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public double Latitude { get; set; }

        [BsonRequired]
        public double Longitude { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
