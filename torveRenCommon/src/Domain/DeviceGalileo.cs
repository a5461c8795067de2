using System.ComponentModel;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// Firmware version, last activity and debug mode for this device type; each field is left out of
/// the stored document when null.
/// </summary>
public class DeviceGalileo {
    /// <summary>
    ///     Version will be in the format YYYY.MM.DD.HH.MM.SS version = 2025.07.08.14.01.04
    /// </summary>
    [BsonIgnoreIfNull]
    public string? FirmwareVersion { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? LastActivity { get; set; }

    /// <summary>
    /// Nullable so that "unknown" stays apart from false.
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("Device is Debug Mode")]
    public bool? InDebugMode { get; set; }
}
