/*
 * Records one device history entry: the author, a message, a UTC timestamp and an optional UTC
 * reminder. Local-time views are computed for display and are not stored.
 */
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class DeviceHistory {
    /// <summary>
    /// ObjectIdConverter handles the Newtonsoft JSON form of this ObjectId.
    /// </summary>
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId UserId { get; set; }

    public string? UserName { get; set; }
    public string? Message { get; set; }

    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? ReminderTime { get; set; }

    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime DateTime { get; set; }

    /// <summary>
    /// Unlike LocalReminderTime, this always has a value because DateTime is not nullable.
    /// </summary>
    [BsonIgnore] public DateTime LocalDateTime => DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    [BsonIgnore] public DateTime? LocalReminderTime => ReminderTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
}
