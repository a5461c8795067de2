namespace _torveRen.Common.Data.Device;

/// <summary>
/// The time a device spent at a point on one day, as the permanence report lists it.
/// </summary>
public class DevicePointMetricDataNew
{
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string PointId { get; set; }
    public string PointName { get; set; }
    public string AreaTypeId { get; set; }
    public string AreaTypeName { get; set; }
    public DateTime Date { get; set; }
    public bool Inside { get; set; }
    public double TotalTime { get; set; }
    public int? TotalTimeAllowed { get; set; }
    public string DevicePeriodOfMovement { get; set; }
}
