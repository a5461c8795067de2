/*
 * Lookup document for a ticket type with Portuguese and English labels, both BsonRequired; when
 * IsPublic or Hidden is absent from a document it loads as false.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class TicketType
    {
        [BsonId]
        public ObjectId ID { get; set; }

        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonRequired]
        public string ValuePT { get; set; }

        [BsonRequired]
        public string ValueEN { get; set; }

        [BsonIgnoreIfNull]
        public bool IsPublic { get; set; }

        [BsonIgnoreIfNull]
        public bool Hidden { get; set; }
    }
}
