/*
 * Stores names and enabled flags for four panic inputs. BsonIgnoreIfNull can only omit the name
 * fields, because the bool flags are never null and are always written.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class PanicData {
    [BsonIgnoreIfNull]
    public string? PanicOneName { get; set; }

    [BsonIgnoreIfNull]
    public bool PanicOneEnabled { get; set; }

    [BsonIgnoreIfNull]
    public string? PanicTwoName { get; set; }

    [BsonIgnoreIfNull]
    public bool PanicTwoEnabled { get; set; }

    [BsonIgnoreIfNull]
    public string? PanicThreeName { get; set; }

    [BsonIgnoreIfNull]
    public bool PanicThreeEnabled { get; set; }

    [BsonIgnoreIfNull]
    public string? PanicFourName { get; set; }

    [BsonIgnoreIfNull]
    public bool PanicFourEnabled { get; set; }
}
