/*
 * Maps a MongoDB result whose _id is a user id and whose "value" field is a dictionary of integer
 * totals. Name is not stored in BSON.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.User;

public class IncomeData
{
    [BsonIgnore]
    public string Name { get; set; }

    [BsonElement("_id")]
    public ObjectId UserId { get; set; }

    [BsonElement("value")]
    public Dictionary<string, int> Values { get; set; }
}
