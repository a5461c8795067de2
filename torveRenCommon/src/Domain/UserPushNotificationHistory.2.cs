/*
 * Records one push notification send per document: the user, an optional device, a CorrelationId
 * linking related records, a UTC When, a free-text Type and whether it succeeded. Each ObjectId is
 * stored in BSON as an ObjectId and is annotated with ObjectIdConverter for JSON output.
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
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId ID { get; set; }

        [BsonRequired()]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId UserId { get; set; }

        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId? DeviceId { get; set; }

        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId CorrelationId { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime When { get; set; }

        public string Type { get; set; }

        [BsonRequired()]
        public bool Success { get; set; }
    }
}
