/*
 * Stores help content for a path, with the updater's id and a UTC update time; reading a stored
 * document that lacks any BsonRequired element throws.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class HelpPage
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UpdaterId { get; set; }
        [BsonRequired]
        public string Path { get; set; }
        [BsonRequired]
        public string Content { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime UpdateTime { get; set; }
    }
}
