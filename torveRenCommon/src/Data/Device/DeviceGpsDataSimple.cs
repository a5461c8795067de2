using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The latest position of a device in short form, as the live map lists it.
/// </summary>
public class DeviceGpsDataSimple
{
    public string Id { get; set; }
    public string DeviceId { get; set; }
    public DateTime CreationTime { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Speed { get; set; }
    public string NorthAngle { get; set; }
    public bool IgnitionOn { get; set; }
    public bool IsMoving { get; set; }
    public bool IsOnline { get; set; }
    public bool IsMobile { get; set; }
    public bool InFirmwareUpdate { get; set; }
    public double PowerSupply { get; set; }
    public EnumManufacturer Manufacturer { get; set; }
    public string DriverId { get; set; }
    public string DriverCode { get; set; }
    public int Blocker { get; set; }
    public int Buzzer { get; set; }
    public string CellProviceName { get; set; }
    public DeviceCanBus DeviceCanBus { get; set; }
    public DeviceEvent DeviceEvent { get; set; }
    public DeviceGeoFence DeviceGeoFence { get; set; }
    public DeviceLinearInput DeviceLinearInput { get; set; }
    public DevicePointOfInterest DevicePointOfInterest { get; set; }
    public LocationNew Location { get; set; }
    public DeviceMacroInput Macro { get; set; }
}
