using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// A position with the blocks the event processing reads.
/// </summary>
public class DeviceGpsEventData
{
    public string Id { get; set; }
    public string DeviceId { get; set; }
    public string DriverId { get; set; }
    public DateTime CreationTime { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Speed { get; set; }
    public double? Hdop { get; set; }
    public long MemoryIndex { get; set; }
    public bool? EngineRunning { get; set; }
    public bool IsMoving { get; set; }
    public bool? IsLoraMessage { get; set; }
    public bool? IsReconstruction { get; set; }
    public bool? IsRunningOutsidePeriod { get; set; }
    public DeviceCanBus DeviceCanBus { get; set; }
    public DeviceComm DeviceComm { get; set; }
    public DeviceEvent DeviceEvent { get; set; }
    public DeviceGeoFence DeviceGeoFence { get; set; }
    public DeviceInput DeviceInput { get; set; }
    public DeviceLinearInput DeviceLinearInput { get; set; }
    public DeviceOutput DeviceOutput { get; set; }
    public DevicePointOfInterest DevicePointOfInterest { get; set; }
}
