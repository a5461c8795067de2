/*
 * Stores one telephone number per document, linked to a user by ID_User, with a numeric Type, a
 * UTC creation time and a separate Int64 Timestamp; both ids go through ObjectIdConverter for
 * Newtonsoft.Json.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class UserTelephone
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonId]
        public ObjectId ID { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRequired]
        public ObjectId ID_User { get; set; }
        [BsonRequired]
        public String Number { get; set; }
        [BsonRequired]
        public Int32 Type { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        public Int64 Timestamp { get; set; }
    }
}
