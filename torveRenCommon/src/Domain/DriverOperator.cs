/*
 * Holds one driver or operator as an id and a display name; both must be present when read from
 * storage.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class DriverOperator
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonRequired]
        public ObjectId DriverId { get; set; }
        [BsonRequired]
        public string Name { get; set; }
    }
}
