/*
 * A person record stored as its own MongoDB document, keyed by an ObjectId that JSON serialization
 * passes through ObjectIdConverter. Name and the active flag are required, and the birth date is
 * stored in UTC.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class UserCrud
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
     
        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public int Idade { get; set; }

        [BsonIgnoreIfNull]
        public decimal Altura { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DataNascimento { get; set; }

        [BsonRequired]
        public bool Ativo { get; set; }
    }
}
