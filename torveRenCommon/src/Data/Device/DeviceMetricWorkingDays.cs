using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// A UTC day on which a device worked, as the working-days aggregation returns it.
/// </summary>
public class DeviceMetricWorkingDays
{
    [BsonElement("_id")]
    public DayKey Key { get; set; }

    /// <summary>
    /// The start of the day as a Unix timestamp in seconds.
    /// </summary>
    [BsonIgnore]
    public long Time => new DateTime(Key.Year, Key.Month, Key.Day, 0, 0, 0, DateTimeKind.Utc).ToUnixTimestamp();

    public class DayKey
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }
}
