namespace _torveRen.Common.Data.Device;

/// <summary>
/// One engine-hour session: a run of ignition-on positions with its totals (UTC times).
/// </summary>
public class DeviceHourmeterData
{
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public double Distance { get; set; }
    public double AverageSpeed { get; set; }
    public TimeSpan TotalIgnitionOn { get; set; }
    public TimeSpan TotalEngineOn { get; set; }
    public TimeSpan TotalMoving { get; set; }
}
