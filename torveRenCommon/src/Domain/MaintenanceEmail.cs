/*
 * Stores one e-mail address tied to a user id as a MongoDB document, both fields required.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class MaintenanceEmail
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public string Email { get; set; }
    }
}
