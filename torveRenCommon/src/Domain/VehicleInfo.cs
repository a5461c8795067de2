/*
 * Describes a company's vehicle by brand and model and embeds a copy of the vehicle type's key,
 * name and capabilities.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class VehicleInfo
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonId]
        public ObjectId Id { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRequired]
        public ObjectId CompanyId { get; set; }
        [BsonRequired]
        public string Brand { get; set; }
        [BsonRequired]
        public string Model { get; set; }
        [BsonRequired]
        public VehicleType.Type Type { get; set; }
        /// <summary>
        /// Joins type name, brand and model with " | ", as "Trator | BrandX | M1".
        /// </summary>
        [BsonIgnore]
        public string DisplayFormatted => $"{Type.Name} | {Brand} | {Model}";
    }
}
