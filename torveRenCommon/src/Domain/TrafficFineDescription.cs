/*
 * Reference record for a traffic fine: an integer Code, its Description, the LegalArticle text and
 * a Points value, all required on load.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class TrafficFineDescription
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public int Code { get; set; }

        [BsonRequired]
        public string Description { get; set; }
      
        [BsonRequired]
        public string LegalArticle { get; set; }

        [BsonRequired]
        public int Points { get; set; }
    }
}
