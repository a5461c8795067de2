/*
 * Records one push notification per document: the target user, an optional device, a correlation
 * id, the time, a type string and whether it succeeded.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class UserPushNotificationHistory
    {
        /// <summary>
        /// Each ObjectId field here is stored as a BSON ObjectId and goes through ObjectIdConverter
        /// when serialized with Newtonsoft.Json.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId ID { get; set; }
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId UserId { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public Nullable<ObjectId> DeviceId { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId CorrelationId { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime When { get; set; }
        public string Type { get; set; }
        [BsonRequired]
        public bool Success { get; set; }

    }
}
