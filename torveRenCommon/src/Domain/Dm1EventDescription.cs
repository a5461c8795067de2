/*
 * Maps a DM1 event type and numeric code to a text description. The enum type is stored as a BSON
 * Int32, and all three values must be present when a document is read back.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Domain;

public class Dm1EventDescription
{
    [BsonId]
    public ObjectId Id { get; set; }
    
    [BsonRequired]
    [BsonRepresentation(MongoDB.Bson.BsonType.Int32)]
    public EnumDm1EventType Type { get; set; }
        
    [BsonRequired]
    public int Code { get; set; }
        
    [BsonRequired]
    public string Description { get; set; }
}
