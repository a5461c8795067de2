/*
 * Maps a named management record of a user to MongoDB, with optional lists of devices and drivers.
 * The creation time is optional, so its local form stays null when unset.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class Management
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ObjectId UserId { get; set; }

    [BsonRequired] public string Name { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? CreationTime { get; set; }

    [BsonIgnoreIfNull] public List<string> Devices { get; set; }

    [BsonIgnore]
    public DateTime? LocalCreationTime => CreationTime?.ToLocal();
    /// <summary>
    /// Not persisted, so it stays null after a load until the caller assigns it, as does
    /// DriversNameFormatted.
    /// </summary>
    [BsonIgnore]
    public string DevicesNameFormatted { get; set; }

    [BsonIgnoreIfNull] public List<string> Drivers { get; set; }

    [BsonIgnore]
    public string DriversNameFormatted { get; set; }

}
