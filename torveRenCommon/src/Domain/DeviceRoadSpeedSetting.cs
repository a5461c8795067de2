using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// Speed limits by road type. SpeedSetting is an enum that is never null, so it is always stored.
/// </summary>
public class DeviceRoadSpeedSetting {
    /// <summary>
    ///     Sete NONE and NULL values to delete speed settings
    /// </summary>
    [BsonIgnoreIfNull]
    public EnumFleetPolicySpeedSetting SpeedSetting { get; set; }

    /// <summary>
    ///     Return the description in output of speedsetting enum
    /// </summary>
    [BsonIgnore]
    public string? SpeedSettingName => EnumNames.GetFleetPolicySpeedSettingName(SpeedSetting);

    /// <summary>
    /// Null means no limit is set for that road type.
    /// </summary>
    [BsonIgnoreIfNull] public int? FastRoad { get; set; }
    [BsonIgnoreIfNull] public int? UnpavedRoad { get; set; }
    [BsonIgnoreIfNull] public int? UrbanRoad { get; set; }

    [BsonIgnoreIfNull] public int? UndefinedRoad { get; set; }

    /// <summary>
    /// Given in seconds, following its Description.
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("In Seconds - Tolerance for speed exceeded events")]
    public int? Tolerance { get; set; }
}
