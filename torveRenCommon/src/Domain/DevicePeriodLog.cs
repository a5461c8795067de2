/*
 * MongoDB document holding a device's movement periods and the flags for holidays, automatic
 * blocking and engine-off alerts. The Id is written through a custom ObjectId converter in
 * Newtonsoft.Json, and NameAction lives only in memory.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

public class DevicePeriodLog
{
    [BsonId]
    [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
    public ObjectId ID { get; set; }

    [BsonRequired]
    public ObjectId ID_Device { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId ID_Action { get; set; }

    [BsonIgnore]
    public string NameAction { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnoreIfNull]
    public DateTime CreationTimeLocal
    {
        // Recomputed on every read from the stored CreationTime with DateTimeUtil.ToLocal and the
        // E_SOUTH_AMERICA_STANDARD_TIME zone. It has no setter, so it changes only when
        // CreationTime changes.
        get => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }

    [BsonIgnoreIfNull]
    public List<Period> PeriodOfMovement { get; set; }

    [BsonIgnoreIfNull]
    public bool AvoidMovementOnHoliday { get; set; }

    [BsonIgnoreIfNull]
    public bool DoBlockAutomatically { get; set; }

    [BsonIgnoreIfNull]
    public bool EnableEngineOffAlertInWorkPeriod { get; set; }
}
