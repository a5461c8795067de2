using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The telemetry totals of one device over a period, as the stats aggregation returns them.
/// </summary>
public class DeviceMetricTelemetryStat
{
    [BsonElement("_id")]
    public ObjectId DeviceId { get; set; }

    [BsonElement("odometer")]
    public double Odometer { get; set; }

    [BsonElement("fuelConsumption")]
    public double FuelConsumption { get; set; }

    [BsonElement("hourmeterEngine")]
    public double HourmeterEngine { get; set; }

    [BsonElement("hourmeterWorked")]
    public double HourmeterWorked { get; set; }

    [BsonElement("weightTotal")]
    public double WeightTotal { get; set; }

    [BsonElement("sprayTotal")]
    public double SprayTotal { get; set; }

    [BsonElement("totalArea")]
    public double TotalArea { get; set; }
}
