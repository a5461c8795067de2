using System.ComponentModel;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// Antenna mounting offsets; each one is left out when null so that "not measured" stays apart from
/// zero. The units follow the field notes, and wheel base is given in meters.
/// </summary>
public class DeviceGpsOffset {
    /// <summary>
    ///     Avarage value os offets
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("Offset Average")]
    public double? OffsetAvg { get; set; }

    /// <summary>
    ///     Value on meter between axles
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("Between axles")]
    public int? WheelBase { get; set; }

    /// <summary>
    ///     Height of gps position - height of ground
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("")]
    public int? Height { get; set; }

    /// <summary>
    ///     Distance position of gps to right
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("GPS position right")]
    public int? OffsetRight { get; set; }

    /// <summary>
    ///     Distance position of gps to left
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("GPS position left")]
    public int? OffsetLeft { get; set; }

    /// <summary>
    ///     Distance position of gps to front
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("GPS position front")]
    public int? OffsetFront { get; set; }

    /// <summary>
    ///     Distance position of gps to back
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("GPS position back")]
    public int? OffsetBack { get; set; }
}
