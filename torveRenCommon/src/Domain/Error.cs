/*
 * Logs a caught exception as a MongoDB document. It stores the message, inner exception, stack
 * trace, request context, a hash code and an occurrence count. The creation time is kept in UTC,
 * and the ID and local time are worked out on read.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;


[Serializable]
public class Error
{
    [BsonId]
    public ObjectId ID { get; set; }

    /// <summary>
    /// Derived from ID on each read, so it exists only for callers that need the ObjectId as text.
    /// </summary>
    [BsonIgnore]
    public string ID_String { get => ID.ToString(); }

    /// <summary>
    /// Has no Bson attribute, so it is always written under the default mapping, even when left as
    /// ObjectId.Empty.
    /// </summary>
    public ObjectId ID_User { get; set; }

    [BsonRequired]
    public int HashCode { get; set; }
    
    [BsonRequired]
    public string Message { get; set; }
    
    [BsonIgnoreIfNull]
    public string InnerException { get; set; }
    
    [BsonIgnoreIfNull]
    public string StackTrace { get; set; }
    
    [BsonIgnoreIfNull]
    public string ControllerName { get; set; }
    
    [BsonIgnoreIfNull]
    public string ActionName { get; set; }
    
    [BsonIgnoreIfNull]
    public List<string> Parameters { get; set; }
    
    [BsonIgnoreIfNull]
    public string Ip { get; set; }

    [BsonRequired]
    public int Type { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfOccurredTime { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    /// <summary>
    /// Not nullable, so an unset CreationTime is still converted and returned as a local time.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); 
}
