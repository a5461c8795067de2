/*
 * Describes a weather station document owned by a user, with its place held in an embedded
 * WeatherLocation subdocument.
 */
using _torveRen.Common.Gateway;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class WeatherStation
    {
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public WeatherLocation Location { get; set; }
        [BsonRequired]
        public bool IsActive { get; set; }
        /// <summary>
        /// Saved with a UTC kind, so the driver stores a local time assigned here converted to UTC.
        /// </summary>
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        [BsonIgnoreIfNull]
        public EWeatherStationType Type { get; set; }
    }

    /// <summary>
    /// Every member is BsonRequired, so a stored location missing any of them fails to deserialize.
    /// </summary>
    public class WeatherLocation
    {
        [BsonRequired, Description("Exclusive from ClimaTempo")]
        public int CityId { get; set; }
        [BsonRequired]
        public string City { get; set; }
        [BsonRequired]
        public string State { get; set; }
        [BsonRequired]
        public double Latitude { get; set; }
        [BsonRequired]
        public double Longitude { get; set; }
    }
}
