/*
 * Maps a MongoDB document whose _id element is read as the user ObjectId, alongside a
 * NumberOfSimcards count.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

public class SimcardTotalData
{
    [BsonElement("_id")]
    public ObjectId UserId { get; set; }
    
    [BsonElement("NumberOfSimcards")]
    public long NumberOfSimcards { get; set; }
}
