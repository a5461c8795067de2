/*
 * Stores optional minimum and maximum bounds for speed, RPM, spray flow, seeds, weight, platform
 * height and weather readings. Each bound is an independent nullable int, and any null bound is
 * left out of the MongoDB document.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceLimits {
    /// <summary>
    /// The min and max are separate values, and this class does not relate one to the other.
    /// </summary>
    [BsonIgnoreIfNull] public int? SpeedMin { get; set; }
    [BsonIgnoreIfNull] public int? SpeedMax { get; set; }

    [BsonIgnoreIfNull] public int? RpmMin { get; set; }
    [BsonIgnoreIfNull] public int? RpmMax { get; set; }

    [BsonIgnoreIfNull] public int? SprayFlowMin { get; set; }
    [BsonIgnoreIfNull] public int? SprayFlowMax { get; set; }

    [BsonIgnoreIfNull] public int? SeedsMin { get; set; }
    [BsonIgnoreIfNull] public int? SeedsMax { get; set; }

    [BsonIgnoreIfNull] public int? WeightMin { get; set; }
    [BsonIgnoreIfNull] public int? WeightMax { get; set; }

    [BsonIgnoreIfNull] public int? PlatformHeightMin { get; set; }
    [BsonIgnoreIfNull] public int? PlatformHeightMax { get; set; }

    /// <summary>
    /// Temperature bounds are signed ints, so a negative minimum can be stored.
    /// </summary>
    [BsonIgnoreIfNull] public int? WeatherTemperatureMin { get; set; }
    [BsonIgnoreIfNull] public int? WeatherTemperatureMax { get; set; }

    [BsonIgnoreIfNull] public int? WeatherHumidityMin { get; set; }
    [BsonIgnoreIfNull] public int? WeatherHumidityMax { get; set; }

    [BsonIgnoreIfNull] public int? WeatherWindMin { get; set; }
    [BsonIgnoreIfNull] public int? WeatherWindMax { get; set; }
}
