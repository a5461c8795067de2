using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The number of pending maintenances of one device.
/// </summary>
public class MaintenanceCount
{
    [BsonElement("_id")]
    public ObjectId DeviceId { get; set; }
    public int Pending { get; set; }
}
