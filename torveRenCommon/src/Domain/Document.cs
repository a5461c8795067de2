using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

/// <summary>
/// A user's document with an optional expiry date that drives the due-date warning.
/// </summary>
public class Document
{
    [BsonId]
    public ObjectId Id { get; set; }
        
    [BsonRequired]
    public ObjectId UserId { get; set; }
        
    /// <summary> Related DocumentType Id </summary>
    [BsonRequired]
    public ObjectId TypeId { get; set; }
        
    /// <summary> Related DocumentType Name (Populate via aggregation lookup) </summary>
    [BsonIgnore]
    public string TypeName { get; set; } = null!;

    [BsonRequired]
    public string Name { get; set; } = null!;
        
    /// <summary>
    /// Stored as UTC; LocalCreationTime converts it for display and is never persisted.
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }
        
    [BsonIgnore]
    public DateTime LocalCreationTime => CreationTime.ToLocal();
        
    /// <summary>
    /// A non-nullable ObjectId is never null, so BsonIgnoreIfNull does not omit it and an unset id
    /// is still written.
    /// </summary>
    [BsonIgnoreIfNull]
    public ObjectId DeviceId { get; set; }
            
    [BsonIgnoreIfNull]
    public ObjectId DriverId { get; set; }
        
    [BsonIgnoreIfNull]
    public string? DeviceName { get; set; }
        
    [BsonIgnoreIfNull]
    public string? DriverName { get; set; }

    /// <summary> Who owns the Driver </summary>
    [BsonIgnoreIfNull]
    public ObjectId? CreatorId { get; set; }
        
    /// <summary> Expire date of the Document </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? DueDateTime { get; set; }
        
    [BsonIgnore]
    public DateTime? LocalDueDateTime => DueDateTime?.ToLocal();
        
    /// <summary> Days of anticipation for the notification of Expired Document </summary>
    [BsonIgnoreIfNull]
    public int? DaysUntilDueWarning { get; set; }
        
    public bool IsDeleted { get; set; }
        
    /// <summary>
    /// Flag for the due warning having been sent for this document.
    /// </summary>
    public bool DocumentDueWarningSent { get; set; }

    [BsonIgnoreIfNull] 
    public List<string>? Attachments { get; set; }
        
    [BsonIgnoreIfNull]
    public string? UpdateUserID { get; set; }
        
    [BsonIgnoreIfNull]
    public string? UpdateUserName { get; set; }
}
