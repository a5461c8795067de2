/*
 * Maps a user message to MongoDB. Id and ID_User are stored as BSON strings, and status and type
 * are stored as ints. IsRead and LocalCreationTime are derived and not stored. ContentRaw is
 * stored, but it falls back to a plain-text form of Content.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class Message
{
    [BsonId]
    [BsonRepresentation(BsonType.String)]
    public string Id { get; set; }

    /// <summary>
    /// Backing field for ContentRaw. A null or empty value makes the getter derive the text from
    /// Content instead.
    /// </summary>
    private string contentRaw;
    
    [BsonRepresentation(BsonType.String)]
    [BsonRequired]
    public string ID_User { get; set; }

    [BsonRequired] public string Title { get; set; }

    [BsonRequired] public string Content { get; set; }

    [BsonIgnoreIfNull]
    public string ContentRaw
    {
        // When no raw text was set, Content is passed through Text.Text.Strip and trimmed, and the
        // literal phrase "Visualizar no Google Maps" is removed. The driver serializes through
        // this getter, so the derived text is what gets written when the field was unset.
        get => !string.IsNullOrEmpty(contentRaw) ? contentRaw.Trim() : Text.Text.Strip(Content).Trim().Replace("Visualizar no Google Maps", string.Empty);
        set => contentRaw = value;
    }

    [BsonRequired]
    [BsonRepresentation(BsonType.Int32)]
    public EnumMessageStatus Status { get; set; }

    [BsonRequired]
    [BsonRepresentation(BsonType.Int32)]
    public EnumMessageType Type { get; set; }

    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public EnumEventLogType EventType { get; set; }

    [BsonRepresentation(BsonType.String)]
    [BsonIgnoreIfNull]
    public string DeviceGpsId { get; set; }
    
    [BsonIgnoreIfNull] public double? Latitude { get; set; }

    [BsonIgnoreIfNull] public double? Longitude { get; set; }

    //TO CONTROL VIEWED/APP USAGE
    [BsonIgnoreIfNull] public bool NotificationShowed { get; set; } = false;

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? InsertionTime { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnore]
    public bool IsRead => Status == EnumMessageStatus.READ;

    [BsonIgnore]
    public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime);

    [BsonIgnoreIfNull] public string Color { get; set; }

    public EnumAppType? AppDestinationType { get; set; }

    #region Driver

    [BsonIgnoreIfNull]
    public EnumDriverAppModules? Module { get; set; }

    [BsonIgnoreIfNull]
    public string ID_Driver { get; set; }

    #endregion
}
