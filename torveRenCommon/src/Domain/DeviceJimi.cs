using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// Firmware version and a list of event sensitivities; a null list is not stored.
/// </summary>
public class DeviceJimi {
    /// <summary>
    ///     Firmware version os device
    /// </summary>
    [BsonIgnoreIfNull]
    public string? FirmwareVersion { get; set; }

    /// <summary>
    ///     Device in event sensitivity configuration
    /// </summary>
    [BsonIgnoreIfNull]
    public List<JimiEventSensitivity>? JimiEventSensitivities { get; set; }
    
    /// <summary>
    /// One sensitivity entry; Value and Duration are doubles that default to 0 and are always
    /// stored.
    /// </summary>
    public class JimiEventSensitivity {
        /// <summary>
        ///     Jimi Event Sensitive Type
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumJimiEventSensitivityType Type { get; set; }
        /// <summary>
        ///     Figure representing the event sensitivity value
        /// </summary>
        [BsonIgnoreIfNull]
        public double Value { get; set; }
        /// <summary>
        ///     Figure representing the event sensitivity duration
        /// </summary>
        [BsonIgnoreIfNull]
        public double Duration { get; set; }
        
    }
}
