/*
 * Embedded farm location: a numeric city id, city and state names, and float coordinates, all
 * required when deserializing.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class FarmLocation
    {
        [BsonRequired]
        public int CityId { get; set; }

        [BsonRequired]
        public string City { get; set; }

        [BsonRequired]
        public string State { get; set; }

        [BsonRequired]
        public float Latitude { get; set; }

        [BsonRequired]
        public float Longitude { get; set; }
    }
}
