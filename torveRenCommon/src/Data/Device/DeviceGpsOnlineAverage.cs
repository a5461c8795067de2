namespace _torveRen.Common.Data.Device;

/// <summary>
/// The share of positions with a valid connection, for one carrier or for all ("TODAS").
/// </summary>
public class DeviceGpsOnlineAverage
{
    public string Name { get; set; }
    public double OnlineAverage { get; set; }
    public int Positions { get; set; }
    public double PositionsAverage { get; set; }
}
