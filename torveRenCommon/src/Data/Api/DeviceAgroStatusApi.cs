/*
 * Holds one status snapshot of a device by Id: movement, work, connection and ignition flags,
 * coordinates, city, control area and the time of the reading.
 */
namespace _torveRen.Common.Data.Api;

public class DeviceAgroStatusApi
{
    public string Id { get; set; }
    public bool IsMoving { get; set; }
    public bool IsWorking { get; set; }
    public bool IsMobile { get; set; }
    public bool HasLostConnection { get; set; }
    public bool IgnitionOn { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string City { get; set; }
    public string ControlArea { get; set; }
    public DateTime DateTime { get; set; }
}
