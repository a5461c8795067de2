/*
 * Stores one telephone number for the user in ID_User, with a numeric Type code, a UTC
 * CreationTime and a separate long Timestamp. Both ObjectIds are annotated with ObjectIdConverter
 * for JSON.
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
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }
        [BsonRequired()]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; }
        [BsonRequired()]
        public string Number { get; set; }
        [BsonRequired()]
        public int Type { get; set; }
        [BsonRequired()]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        public long Timestamp { get; set; }
    }
}
