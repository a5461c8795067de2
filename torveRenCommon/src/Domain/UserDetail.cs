/*
 * Per-user SMS counters, the allowance and the number sent, stored as a MongoDB document tied to
 * the user by ID_User.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class UserDetail
    {
        [BsonId]
        public ObjectId ID { get; set; }
        [BsonRequired]
        public ObjectId ID_User { get; set; }
        public int NumberSms { get; set; }
        public int NumberSmsSent { get; set; }
    }
}
