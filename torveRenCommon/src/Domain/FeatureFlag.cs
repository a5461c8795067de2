/*
 * Pairs a feature name with a flag string; Newtonsoft JSON input missing either one is rejected.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class FeatureFlag
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [Newtonsoft.Json.JsonRequired]
        public string Feature { get; set; }
        [Newtonsoft.Json.JsonRequired]
        public string Flag { get; set; }
    }
}
