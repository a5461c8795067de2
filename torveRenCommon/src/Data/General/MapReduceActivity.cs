/*
 * Wraps one map-reduce output document: the _id as an ObjectId, exposed to JSON only as its string
 * form, and the activity data read from value.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.General
{
    public class MapReduceActivity
    {
        [BsonElement("_id")]
        [JsonIgnore]
        public ObjectId IdObject { get; set; }
        [BsonIgnore]
        public string Id => IdObject.ToString();
        [BsonElement("value")]
        public LeadActivityData ActivityData { get; set; }
    }
}
