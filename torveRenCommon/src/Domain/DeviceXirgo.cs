using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// Firmware, config scripts and update progress for this device type. Stored times have no UTC
/// option, while the Local getters convert them to the local zone.
/// </summary>
public class DeviceXirgo {
    /// <summary>
    ///     Firmware version os device
    /// </summary>
    [BsonIgnoreIfNull]
    public string? FirmwareVersion { get; set; }

    /// <summary>
    ///     First Entry on device configuration file
    /// </summary>
    [BsonIgnoreIfNull]
    public string? FirstScript { get; set; }

    /// <summary>
    ///     Second if exists Entry on device configuration file
    /// </summary>
    [BsonIgnoreIfNull]
    public string? SecondScript { get; set; }

    /// <summary>
    ///     Third if exists Entry on device configuration file
    /// </summary>
    [BsonIgnoreIfNull]
    public string? ThirdScript { get; set; }

    /// <summary>
    ///     Used to change Odometer value on Tracker
    /// </summary>
    [BsonIgnoreIfNull]
    public int? OdometerOffset { get; set; }


    /// <summary>
    /// Both update timestamps below are read through the Local properties for display.
    /// </summary>
    [BsonIgnoreIfNull] public string? CurrentFirmware { get; set; }

    [BsonIgnoreIfNull] public string? CurrentConfig { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? UpdateConfigTime { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? UpdateFirmwareTime { get; set; }

    /// <summary>
    /// Returns null when no config update time is set, instead of converting a default date.
    /// </summary>
    [BsonIgnore]
    public DateTime? UpdateConfigTimeLocal {
        // The HasValue guard is needed because Value would throw on null.
        get {
            if (!UpdateConfigTime.HasValue) return null;
            return DateTimeUtil.ToLocal(UpdateConfigTime.Value,
            EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }
    }

    /// <summary>
    /// Same null rule as the config time: no stored time means no local time.
    /// </summary>
    [BsonIgnore]
    public DateTime? UpdateFirmwareTimeLocal {
        get {
            if (!UpdateFirmwareTime.HasValue) return null;
            return DateTimeUtil.ToLocal(UpdateFirmwareTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }
    }

    //tracker not really has this property..
    [BsonIgnoreIfNull] public string? NewFirmware { get; set; }
    /// <summary>
    /// The progress and state fields are kept separately for firmware and config so that each
    /// update can be tracked on its own.
    /// </summary>
    [BsonIgnoreIfNull] public string? FirmwareUpdateState { get; set; }
    [BsonIgnoreIfNull] public int? FirmwareUpdateProgress { get; set; }
    [BsonIgnoreIfNull] public int? ConfgUpdateProgress { get; set; }
    [BsonIgnoreIfNull] public string? ConfgUpdateState { get; set; }
    [BsonIgnoreIfNull] public string? NewConfgName { get; set; }

    /// <summary>
    ///     Latest connection done
    /// </summary>
    [BsonIgnoreIfNull]
    public DateTime? LastActivity { get; set; }
}
