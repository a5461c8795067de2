/*
 * JimiGps maps only a document id; JimiInfo holds two optional insertion ids as public fields, and
 * BSON leaves each one out when it is null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class JimiGps
    {
        [BsonId]
        public ObjectId Id { get; set; }
    }   

    public class JimiInfo
    {
            
            [BsonIgnoreIfNull]
            public ObjectId? PositionInsertionId;
            [BsonIgnoreIfNull]
            public ObjectId? AlarmInsertionId;
                    
    }
}
