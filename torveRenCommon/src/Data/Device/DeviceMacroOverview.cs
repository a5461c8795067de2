using MongoDB.Bson;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The time spent in one macro group over a period, and its share of all groups in percent.
/// </summary>
public class DeviceMacroOverview
{
    public ObjectId? GroupId { get; set; }
    public string GroupName { get; set; }
    public TimeSpan Time { get; set; }
    public double Total { get; set; }
}
