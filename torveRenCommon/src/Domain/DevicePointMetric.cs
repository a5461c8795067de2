/*
 * Models one stay of a device inside a point or polygon area as a MongoDB document. It holds the
 * UTC entry and exit times, the seconds inside, the ignition, engine and moving totals, and
 * speeds, distances and travel times going in and out. A visit justification is optional. Many
 * [BsonIgnore] members are for display: some are filled in memory, such as driver, device and
 * status names, and others are computed from stored values through DateTimeUtil.
 * AreaControlJustification holds a visit's macros and observation. DevicePointMetricJustification
 * is a smaller view that uses the same UTC-to-local conversion and duration formatting.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class DevicePointMetric
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId DeviceId { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId DriverId { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? DeviceGpsId { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId AreaTypeId { get; set; }

    [BsonRequired]
    public ObjectId PointId { get; set; }

    [BsonIgnoreIfNull]
    public string PointCode { get; set; }

    [BsonRequired]
    public string PointName { get; set; }

    [BsonIgnoreIfNull]
    public string PointDescription { get; set; }

    [BsonIgnoreIfNull, Obsolete("Use AreaTypeId instead")]
    public int Type { get; set; }

    [BsonIgnoreIfNull]
    public string AreaTypeName { get; set; }

    [BsonRequired]
    public PointData Point { get; set; }

    [BsonRequired]
    public bool IsPolygon { get; set; }

    /// <summary>
    /// TimeIn is allways UTC
    /// </summary>
    [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc), BsonRepresentation(BsonType.DateTime, AllowTruncation = true)]
    public DateTime TimeIn { get; set; }

    /// <summary>
    /// TimeOut is allways UTC
    /// </summary>
    [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime TimeOut { get; set; }

    /// <summary>
    /// Stored in seconds as a double. TotalInFormatted and MaxAllowedTimeInExceed both read it as
    /// seconds, and the latter divides by 60 before comparing.
    /// </summary>
    [BsonRequired, Description("Time in Seconds")]
    public double TotalIn { get; set; }

    [BsonIgnoreIfNull]
    public bool IgnitionOn { get; set; }

    [BsonIgnoreIfNull, Description("Time ignition on in Seconds")]
    public int TotalIgnitionOn { get; set; }

    [BsonIgnoreIfNull, Description("Time engine running in Seconds")]
    public int TotalEngineRunning { get; set; }

    [BsonIgnoreIfNull, Description("Time on moving in Seconds")]
    public int TotalMoving { get; set; }

    [BsonIgnoreIfNull]
    public double MaxSpeedIn { get; set; }

    [BsonIgnoreIfNull]
    public double MaxSpeedOut { get; set; }

    [BsonIgnoreIfNull, Description("Distance in meters")]
    public double DistanceIn { get; set; }

    [BsonIgnoreIfNull, Description("Distance in meters")]
    public double DistanceOut { get; set; }

    [BsonIgnoreIfNull, Description("Time in seconds")]
    public int TravelTimeIn { get; set; }

    [BsonIgnoreIfNull, Description("Time in seconds")]
    public int TravelTimeOut { get; set; }

    [BsonIgnoreIfNull]
    public bool? AddedManually { get; set; }

    [BsonIgnoreIfNull]
    public bool? DoNeedJustifyVisit { get; set; }

    [BsonIgnoreIfNull]
    public AreaControlJustification Justification { get; set; }

    /// <summary>
    /// An unset TimeIn (DateTime.MinValue) is returned as MinValue and never passed to
    /// DateTimeUtil.ToLocal. Any other value is converted with the E_SOUTH_AMERICA_STANDARD_TIME
    /// zone. LocalTimeOut below follows the same rule.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalTimeIn => TimeIn == DateTime.MinValue ? DateTime.MinValue : DateTimeUtil.ToLocal(TimeIn, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonIgnore]
    public string DriverName { get; set; }

    [BsonIgnore]
    public string DeviceName { get; set; }

    [BsonIgnore]
    public string StatusIn { get; set; }

    [BsonIgnore]
    public string StatusOut { get; set; }

    [BsonIgnore]
    public DateTime LocalTimeOut => TimeOut == DateTime.MinValue ? DateTime.MinValue : DateTimeUtil.ToLocal(TimeOut, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    /// <summary>
    /// Builds a TimeSpan from the second count and formats it without seconds. The travel-time and
    /// total-time strings below do the same with their own second fields.
    /// </summary>
    [BsonIgnore]
    public string TotalInFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalIn), includeSeconds: false);

    [BsonIgnore]
    public string TravelTimeInFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TravelTimeIn), includeSeconds: false);

    [BsonIgnore]
    public string TravelTimeOutFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TravelTimeOut), includeSeconds: false);

    [BsonIgnoreIfNull, Description("Time in minutes")]
    public int MaxAllowedTimeIn { get; set; }

    /// <summary>
    /// The comparison is in minutes. A MaxAllowedTimeIn of 0 or less means there is no limit. For
    /// example, TotalIn 1900 is about 31.7 minutes: that exceeds a limit of 30 but not a limit of
    /// 32.
    /// </summary>
    [BsonIgnore]
    public bool MaxAllowedTimeInExceed => MaxAllowedTimeIn > 0 && TotalIn / 60.0 > (double)MaxAllowedTimeIn;

    [BsonIgnore]
    public string LocalStartTimeFormatted => LocalTimeIn.ToString("HH:mm");

    [BsonIgnore]
    public string LocalEndTimeFormatted => LocalTimeOut.ToString("HH:mm");

    /// <summary>
    /// Produces dd/MM/yyyy(HH:mm - HH:mm) from the local entry date and the local entry and exit
    /// clock times. An unset time shows the MinValue date and 00:00.
    /// </summary>
    [BsonIgnore]
    public string FormattedDateTime => $"{LocalTimeIn.Date:dd/MM/yyyy}({LocalStartTimeFormatted} - {LocalEndTimeFormatted})";

    [BsonIgnore]
    public string TotalTimeIgnitionOnShort => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(this.TotalIgnitionOn), includeSeconds: false);

    [BsonIgnore]
    public string TotalTimeMovingShort => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(this.TotalMoving), includeSeconds: false);

    [BsonIgnore]
    public string TotalTimeEngineOnShort => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(this.TotalEngineRunning), includeSeconds: false);
}

public class AreaControlJustification
{
    public HashSet<KeyValueData<int, string>> Macros { get; set; }

    [BsonIgnore]
    public string MacrosFormatted => (Macros?.Count ?? 0) == 0 ? string.Empty
        : string.Join(" | ", Macros.Select(x => $"{x.Key}: {x.Value}"));

    public string Observation { get; set; }
}

/// <summary>
/// Smaller view of a visit: identifiers, point name, UTC times and seconds inside. DeviceName is
/// filled only in memory.
/// </summary>
public class DevicePointMetricJustification
{
    public ObjectId Id { get; set; }

    public ObjectId DeviceId { get; set; }

    [BsonIgnore]
    public string DeviceName { get; set; }

    public string PointName { get; set; }


    /// <summary>
    /// TimeIn is allways UTC
    /// </summary>
    public DateTime TimeIn { get; set; }

    /// <summary>
    /// Uses the same MinValue guard and fixed-zone conversion as DevicePointMetric.LocalTimeIn, and
    /// LocalTimeOut below does the same.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalTimeIn => TimeIn == DateTime.MinValue ? DateTime.MinValue : DateTimeUtil.ToLocal(TimeIn, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);


    /// <summary>
    /// TimeOut is allways UTC
    /// </summary>
    public DateTime TimeOut { get; set; }

    [BsonIgnore]
    public DateTime LocalTimeOut => TimeOut == DateTime.MinValue ? DateTime.MinValue : DateTimeUtil.ToLocal(TimeOut, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    public double TotalIn { get; set; }

    [BsonIgnore]
    public string TotalInFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(this.TotalIn));
}
