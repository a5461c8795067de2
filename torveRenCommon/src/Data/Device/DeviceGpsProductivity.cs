using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// Positions and moving positions of a set of devices in one quarter hour (UTC start).
/// </summary>
public class DeviceGpsProductivity
{
    public DateTime DateTime { get; set; }
    public int Total { get; set; }
    public int Moving { get; set; }
    public List<ObjectId> Devices { get; set; }
}

/// <summary>
/// A productivity row as the aggregation returns it, keyed by its quarter hour.
/// </summary>
public class DeviceGpsProductivityData
{
    [BsonElement("_id")]
    public QuarterHourKey Key { get; set; }
    public int Total { get; set; }
    public int Moving { get; set; }
    public List<ObjectId> Devices { get; set; }

    public class QuarterHourKey
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int Hour { get; set; }
        public int Interval { get; set; }
    }
}
