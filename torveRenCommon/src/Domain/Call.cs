/*
 * Records a phone call for a user: direction, line, number and UTC start and end times. Read-only
 * views give local times, a direction label and a formatted duration.
 */
using System;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace _torveRen.Common.Domain;

public class Call
{
    [BsonId]
    public ObjectId ID { get; set; }

    /// <summary>
    /// ObjectId.ToString gives the 24-character hex form of the id.
    /// </summary>
    [BsonIgnore] public string? ID_String => ID.ToString();

    [BsonRequired]
    public ObjectId ID_User { get; set; }

    [BsonRequired]
    public bool IsEntry { get; set; }

    [BsonRequired]
    public string Line { get; set; } = null!;

    [BsonRequired]
    public string Number { get; set; } = null!;

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime StartTime { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime EndTime { get; set; }

    [BsonIgnore] public DateTime LocalStartTime => StartTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonIgnore] public DateTime LocalEndTime => EndTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonIgnore]
    public string IsEntryFormatted
    {
        get
        {
            if (!IsEntry)
                return "Chamada";
            return "Recebida";
        }
    }

    [BsonIgnore]
    public string TotalFormatted =>
        DateTimeUtil.GetFormattedTimeSpan(LocalEndTime.Subtract(LocalStartTime), true, true, false, false);
}
