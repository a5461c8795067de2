/*
 * Records how long a background task of a given EventType took and how many items it handled. Each
 * EventType member carries a display name in [Description] and a number in [Tolerance]. The Name
 * and Tolerance getters read these back through extension methods on the enum, so neither is
 * stored in the document.
 */
using _torveRen.Common.Attributes;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain;

public class EventLogMetric
{
    /// <summary>
    /// Tolerance values: AutomaticBlock has 15*60*1000 = 900000 and DeviceMetric has 60*60*1000 =
    /// 3600000. Every other member has 60000.
    /// </summary>
    public enum EventType
    {
        [Description("Submitted Events")]
        [Tolerance(60000)]
        Event = 0,

        [Description("Submitted Locations")]
        [Tolerance(60000)]
        Location = 1,

        [Description("Locations Single")]
        [Tolerance(60000)]
        LocationSingle = 2,
        
        [Description("Automatic Block")]
        [Tolerance(15 * 60 * 1000)]
        AutomaticBlock = 3,
        
        [Description("Device Metric")]
        [Tolerance(60 * 60 * 1000)]
        DeviceMetric = 4,
        
        [Description("Device Event Log")]
        [Tolerance(60000)]
        DeviceEventLog = 5,
        
        [Description("Submitted Events New")]
        [Tolerance(60000)]
        EventNew = 6,
    }

    [BsonId]
    public ObjectId Id { get; set; }

    [BsonIgnore]
    public string Name
    {
        get
        {
            return Type.GetDescription();
        }
    }

    /// <summary>
    /// Has no BsonRepresentation, so the driver's default enum mapping decides how it is stored;
    /// changing a member's number changes what old documents mean.
    /// </summary>
    [BsonIgnoreIfNull]
    public EventType Type { get; set; }

    [BsonRequired]
    public TimeSpan TaskDuration { get; set; }

    /// <summary>
    /// The "c" format prints [-][d.]hh:mm:ss[.fffffff], so 65 seconds prints as "00:01:05".
    /// </summary>
    [BsonIgnore]
    public string TaskDurationFormatted
    {
        get
        {
            return TaskDuration.ToString("c");
        }
    }

    [BsonRequired]
    public int Count { get; set; }

    [BsonIgnore]
    public int Tolerance
    {
        get
        {
            return Type.GetTolerance();
        }
    }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnore]
    public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); 
}
