/*
 * Lookup document for a ticket subject, with Portuguese and English labels and ID_TicketType
 * linking it to a type; when IsPublic or Hidden is absent from a document it loads as false.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class TicketSubject
    {
        [BsonId]
        public ObjectId ID { get; set; }

        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonRequired]
        public ObjectId ID_TicketType { get; set; }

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
