/*
 * Holds trip-processing bookmarks stored in MongoDB. These are two UTC timestamps and an optional
 * reprocessed flag, plus local-time views that are computed on read and never persisted.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class Trip {
    /// <summary>
    ///     Data last processed
    /// </summary>
    [BsonElement]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? LastTripProcessed { get; set; }

    /// <summary>
    /// Passes LastTripProcessed through ToLocal with the South America standard zone. It is null
    /// whenever LastTripProcessed is null.
    /// </summary>
    [BsonIgnore]
    public DateTime? LastTripProcessedLocal => LastTripProcessed?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    /// <summary>
    /// BsonIgnoreIfNull leaves the field out of the document while it is null.
    /// </summary>
    [BsonIgnoreIfNull]
    public bool? Reprocessed { get; set; }

    /// <summary>
    ///     Last date from device received
    /// </summary>
    [BsonElement]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? LastMessageToProcess { get; set; }

    [BsonIgnore]
    public DateTime? LastMessageToProcessLocal => LastMessageToProcess?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
}
