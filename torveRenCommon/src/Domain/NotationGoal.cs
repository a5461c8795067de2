/*
 * Maps a user's goal for a notation code to MongoDB, holding the goal both as a string Value and
 * as a count of seconds.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class NotationGoal
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ObjectId UserId { get; set; }

    [BsonIgnoreIfNull] public int NotationCode { get; set; }

    [BsonIgnoreIfNull] public string Value { get; set; }

    [BsonIgnoreIfNull] public int ValueInSeconds { get; set; }
}
