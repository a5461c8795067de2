/*
 * Represents one macro event sent by a device, stored in MongoDB with its code, name, optional
 * value, driver, area, position and time. The fields marked BsonIgnore are not persisted; they
 * hold values set in memory, such as activation time and percentage, device group and end time.
 * The Local properties convert stored times to the E_SOUTH_AMERICA_STANDARD_TIME zone on each
 * read.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMacro
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonRequired]
    public ObjectId DeviceId { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? GroupId { get; set; }

    [BsonIgnoreIfNull]
    public string? GroupName { get; set; }

    /// <summary>
    /// Code and Name are required, so reading a stored document without them fails.
    /// </summary>
    [BsonRequired]
    public int Code { get; set; }

    [BsonRequired]
    public string Name { get; set; }

    [BsonIgnoreIfNull]
    public long? Value { get; set; }

    [BsonIgnoreIfNull]
    public bool? IsFreeNumber { get; set; }

    [BsonIgnoreIfNull]
    public bool IsAlert { get; set; }

    [BsonRequired]
    public PointData Point { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? DriverId { get; set; }

    [BsonIgnoreIfNull]
    public string? DriverName { get; set; }

    [BsonIgnoreIfNull]
    public string? AreaName { get; set; }

    [BsonRequired]
    public DateTime DateTime { get; set; }

    [BsonIgnoreIfNull]
    public bool IsAdjustment { get; set; }

    [BsonIgnore]
    public DateTime LocalDateTime { get => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

    [BsonIgnore]
    public TimeSpan ActivatedTime { get; set; }

    /// <summary>
    /// Exposes ActivatedTime in seconds with fractions; for example, 1 minute 30.5 seconds gives
    /// 90.5.
    /// </summary>
    [BsonIgnore]
    public double ActivatedTimeSeconds { get => ActivatedTime.TotalSeconds; }

    [BsonIgnore]
    public TimeSpan ActivatedHourMotorTime { get; set; }

    [BsonIgnore]
    public double ActivatedPercentage { get; set; }

    [BsonIgnore]
    public ObjectId? DeviceGroupId { get; set; }

    [BsonIgnore]
    public string? DeviceGroupName { get; set; }

    [BsonIgnore]
    public string? DeviceName { get; set; }

    [BsonIgnore]
    public TimeSpan TotalTime { get; set; }

    [BsonIgnore]
    public DateTime EndTime { get; set; }

    [BsonIgnore]
    public DateTime LocalEndTime { get => EndTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

}
