using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The road summaries of one device (or one device group) over a period.
/// </summary>
public class DeviceMetricRoadsSummaryData
{
    public DeviceInfoMetricRoad DeviceInfo { get; set; }
    public List<DeviceMetricRoadData> RoadsSummary { get; set; }
}

/// <summary>
/// The device a road summary belongs to.
/// </summary>
public class DeviceInfoMetricRoad
{
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string DeviceGroupId { get; set; }
    public string DeviceGroupName { get; set; }
    public DeviceRoadSpeedSetting DeviceRoadSpeedSetting { get; set; }
}

/// <summary>
/// One road type of a summary over a period; the summary code reads it as a DeviceMetricRoad.
/// </summary>
public class DeviceMetricRoadData : DeviceMetricRoad
{
}
