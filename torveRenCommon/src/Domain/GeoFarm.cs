/*
 * Carries a farm's ObjectId and name, embedded in GeoFence through its Farm property.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class GeoFarm
    {
        [BsonIgnoreIfNull]
        public ObjectId FarmId { get; set; }
        [BsonIgnoreIfNull]
        public string Name { get; set; }
    }
}
