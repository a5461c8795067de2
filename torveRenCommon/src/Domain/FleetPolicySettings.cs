/*
 * One version of a fleet policy's limits, stored inside FleetPolicy.Settings: speed, idle,
 * driving-time, signal and fuel or engine event thresholds, plus the groups it applies to. Most
 * thresholds are nullable, so unset ones are left out of the document. The region at the end holds
 * display values that are either computed from stored fields or left for the caller to fill, and
 * none of them is persisted. AccelerometerSensitivityName builds on AccelerometerValue, which
 * depends on both FleetType and AccelerometerSensitivity.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain;
public class FleetPolicySettings
{
    /// <summary>
    /// ObjectId is a value type, so BsonIgnoreIfNull never omits it and the field is always
    /// written.
    /// </summary>
    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId UpdateUserId { get; set; }

    [BsonIgnoreIfNull]
    public List<string> GroupsId { get; set; }

    [BsonIgnoreIfNull]
    public int? MaxSpeed { get; set; }

    [BsonIgnoreIfNull]
    public bool? OutputMaxSpeedDisable { get; set; }

    [BsonRequired]
    public string ContractTerm { get; set; }

    [BsonIgnoreIfNull]
    [Description("In Seconds")]
    public int? MaxSpeedToleranceTime { get; set; }

    [BsonIgnoreIfNull]
    [Description("In Minutes")]
    public int? MaxIdleEngineTime { get; set; }

    [BsonIgnoreIfNull]
    public EnumSensibility? AccelerometerSensitivity { get; set; }

    [BsonIgnoreIfNull]
    public EnumFleetType? FleetType { get; set; }

    [BsonIgnoreIfNull]
    public DeviceRoadSpeedSetting RoadSpeedSetting { get; set; }

    [BsonIgnoreIfNull]
    public int? MaxSpeedOnTheRain { get; set; }

    [BsonIgnoreIfNull]
    public int? SpeedValueTolerance { get; set; }

    [BsonIgnoreIfNull]
    [Description("In Minutes")]
    public int? MaxTimeInUninterruptedDriving { get; set; }

    [BsonIgnoreIfNull]
    [Description("In Minutes")]
    public int? MaxTimeWithoutSignalForAlert { get; set; }

    [BsonIgnoreIfNull]
    public List<Period> PeriodOfMovement { get; set; }

    /// <summary>
    /// This bool, EnableEngineOffAlertInWorkPeriod and both DateTime fields below are non-nullable,
    /// so they are always written despite BsonIgnoreIfNull.
    /// </summary>
    [BsonIgnoreIfNull]
    public bool AvoidMovementOnHoliday { get; set; }

    [BsonIgnoreIfNull]
    public bool? DoBlockAutomatically { get; set; }

    [BsonIgnoreIfNull]
    public bool EnableEngineOffAlertInWorkPeriod { get; set; }

    /// <summary>
    /// FleetPolicy.CurrentSetting picks the version with the latest CreationTime; on equal times,
    /// the one later in the list wins because the sort is stable.
    /// </summary>
    [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime WorkingPeriodTime { get; set; }

    [BsonIgnoreIfNull]
    public int? LowFuelLevelEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? MaxFuelLevelDropEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? LowAdBlueTankLevelEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? SupplyEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? RpmExceededEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? MaxRpmToNeutralPointEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? MinSpeedToNeutralPointEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? EngineOffToleranceAfterStopEventValue { get; set; }

    [BsonIgnoreIfNull]
    public int? KickdownEventValue { get; set; }

    #region DtoFields
    [BsonIgnore]
    public string LocalCreationTime
    {
        // Shows today's date when CreationTime is unset; otherwise shows the UTC time converted to
        // South America Standard Time as a short date.
        get => CreationTime == DateTime.MinValue ? DateTimeUtil.Now.ToShortDateString() : DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToShortDateString();
    }
    [BsonIgnore]
    public string FleetTypeName => FleetType switch
    {
        EnumFleetType.LIGHT => "Leve",
        EnumFleetType.HEAVY => "Pesada",
        _ => "Não configurado",
    };

    /// <summary>
    /// Appends the threshold text from AccelerometerValue, so MEDIUM on a HEAVY fleet reads "Média
    /// (200mG - 7Km/h/s)". With no fleet type set, the parentheses are empty.
    /// </summary>
    [BsonIgnore]
    public string AccelerometerSensitivityName => AccelerometerSensitivity switch
    {
        EnumSensibility.MINIMUM =>"Mínima ("+ AccelerometerValue +")",
        EnumSensibility.MEDIUM => "Média (" + AccelerometerValue + ")",
        EnumSensibility.HIGH => "Alta (" + AccelerometerValue + ")",
        _ => "Não configurado",
    };

    /// <summary>
    /// Chooses by fleet type first and then by sensitivity; any unset or unmatched value gives an
    /// empty string.
    /// </summary>
    [BsonIgnore]
    public string AccelerometerValue => FleetType switch
    {
        EnumFleetType.LIGHT => AccelerometerSensitivity switch
        {
            EnumSensibility.MINIMUM => "600mG - 21Km/h/s",
            EnumSensibility.MEDIUM => "400mG - 14Km/h/s",
            EnumSensibility.HIGH => "220mG - 8Km/h/s",
            _ => "",
        },
        EnumFleetType.HEAVY => AccelerometerSensitivity switch
        {
            EnumSensibility.MINIMUM => "250mG - 9Km/h/s",
            EnumSensibility.MEDIUM => "200mG - 7Km/h/s",
            EnumSensibility.HIGH => "150mG - 5Km/h/s",
            _ => "",
        },
        _ => "",
    };

    /// <summary>
    /// Not stored and not set by this class, so it stays null unless the caller fills it.
    /// </summary>
    [BsonIgnore]
    public List<string> GroupsName { get; set; }

    [BsonIgnore]
    public string UpdaterUserName { get; set; }
    #endregion
}
