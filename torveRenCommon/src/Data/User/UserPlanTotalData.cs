/*
 * Maps a MongoDB result whose _id is a user id. It carries the plan type, the count of plans and
 * their summed value under matching element names.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Data.User;

public class UserPlanTotalData
{
    [BsonElement("_id")]
    public ObjectId UserId { get; set; }
    [BsonElement("Type")]
    public EnumUserPlanType Type { get; set; }
    [BsonElement("NumberOfPlans")]
    public long NumberOfPlans { get; set; }
    [BsonElement("SumOfPlans")]
    public long SumOfPlans { get; set; }
}
