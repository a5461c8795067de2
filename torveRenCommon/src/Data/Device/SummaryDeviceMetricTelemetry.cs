using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The telemetry totals of one device in one area over the period in Interval.
/// </summary>
public class SummaryDeviceMetricTelemetry
{
    [BsonElement("_id")]
    public ObjectId DeviceId { get; set; }
    public ObjectId? AreaId { get; set; }
    public double Odometer { get; set; }
    public double FuelConsumption { get; set; }
    public double HourmeterEngine { get; set; }
    public double HourmeterWorked { get; set; }
    public double SprayTotal { get; set; }
    public double TotalArea { get; set; }

    [BsonIgnore]
    public Interval Interval { get; set; }
}
