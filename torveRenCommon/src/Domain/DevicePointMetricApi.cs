/*
 * Describes an area visit for API output: the area, the device and driver, UTC entry and exit
 * times, and the seconds spent inside. Names, plate and area type name are filled only in memory.
 * The local times and duration text are computed from the stored UTC values.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain;

public class DevicePointMetricApi
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonRequired]
    public ObjectId AreaId { get; set; }

    [BsonRequired]
    public string AreaCode { get; set; }

    [BsonRequired]
    public string AreaName { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId AreaTypeId { get; set; }

    [BsonIgnore]
    public string AreaTypeName { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId DeviceId { get; set; }

    [BsonIgnore]
    public string DeviceName { get; set; }

    [BsonIgnore]
    public string DevicePlate { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? DriverId { get; set; }

    [BsonIgnore]
    public string DriverName { get; set; }

    [BsonRequired]
    public PointData Point { get; set; }

    [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime UtcTimeIn { get; set; }

    /// <summary>
    /// An unset time returns MinValue. Otherwise it calls DateTimeUtil.ToLocal with no zone
    /// argument, unlike DevicePointMetric, which passes E_SOUTH_AMERICA_STANDARD_TIME. LocalTimeOut
    /// follows the same rule.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalTimeIn => UtcTimeIn == DateTime.MinValue ? DateTime.MinValue : DateTimeUtil.ToLocal(UtcTimeIn);

    [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime UtcTimeOut { get; set; }

    [BsonIgnore]
    public DateTime LocalTimeOut => UtcTimeOut == DateTime.MinValue ? DateTime.MinValue : DateTimeUtil.ToLocal(UtcTimeOut);

    [BsonRequired, Description("Time in Seconds")]
    public double TotalInSeconds { get; set; }

    [BsonIgnore]
    public string TotalInFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalInSeconds), includeSeconds: false);
}
