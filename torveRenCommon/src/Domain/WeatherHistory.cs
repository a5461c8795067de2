/*
 * Models one weather reading stored in MongoDB. Only the BsonRequired members are saved. The
 * BsonIgnore members are either computed on each read from Icon and DateTime or filled in memory
 * after loading.
 */
using _torveRen.Common.Gateway;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class WeatherHistory
    {
        /// <summary>
        /// ObjectIdConverter handles the two ObjectId fields when a reading is written or read as
        /// JSON.
        /// </summary>
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId WeatherStationId { get; set; }
        [BsonRequired]
        public double Temperature { get; set; }
        [BsonRequired]
        public double WindVelocity { get; set; }
        [BsonRequired]
        public string WindDirection { get; set; }
        [BsonRequired]
        public double Humidity { get; set; }
        [BsonRequired, Description("Exclusive from ClimaTempo")]
        public string Icon { get; set; }
        [BsonIgnore]
        public List<string> IconClasses => WeatherProvider.GetIconClasses(Icon);
        /// <summary>
        /// Stored and read as UTC. LocalDateTime converts this value on every access to the fixed
        /// zone named by the enum.
        /// </summary>
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }
        [BsonIgnore]
        public DateTime LocalDateTime => DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        /// <summary>
        /// City through StationType are never written to or read from the database, so a loaded
        /// reading keeps their defaults until code sets them.
        /// </summary>
        [BsonIgnore]
        public string City { get; set; }
        [BsonIgnore]
        public string State { get; set; }
        [BsonIgnore]
        public double Latitude { get; set; }
        [BsonIgnore]
        public double Longitude { get; set; }
        [BsonIgnore]
        public double Distance { get; set; }
        [BsonIgnore]
        public EWeatherStationType StationType { get; set; }
        [BsonIgnore]
        public bool IsOpenWeather => OpenWeatherApi.IsOpenWeatherBasedOnPrefix(Icon);
    }
}
