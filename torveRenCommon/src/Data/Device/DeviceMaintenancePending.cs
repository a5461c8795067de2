using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The first threshold (smallest EndValue) of the open maintenances of a device, per preventive
/// type and user.
/// </summary>
public class DeviceMaintenancePending
{
    [BsonElement("_id")]
    public PendingKey Key { get; set; }
    public long EndValue { get; set; }

    public class PendingKey
    {
        public ObjectId DeviceId { get; set; }
        public EnumMaintenancePreventiveType Type { get; set; }
        public ObjectId UserId { get; set; }
    }
}
