/*
 * A tyre brand document: a MongoDB key, a required name, and Id_String, which gives the key as
 * text without storing it.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class TyreBrand
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonIgnore]
        public string Id_String { get => Id.ToString(); }

        [BsonRequired]
        public string Name { get; set; }
    }
}
