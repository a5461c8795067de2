using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The macros of one device, as the overview aggregation groups them.
/// </summary>
public class DeviceMacroItems
{
    [BsonElement("_id")]
    public ObjectId DeviceId { get; set; }

    [BsonElement("macros")]
    public List<DeviceMacroItem> Macros { get; set; }
}

/// <summary>
/// A macro entry of a device at a time.
/// </summary>
public class DeviceMacroItem
{
    public DateTime DateTime { get; set; }
    public int Code { get; set; }
    public string Name { get; set; }
    public ObjectId? GroupId { get; set; }
    public string GroupName { get; set; }
}
