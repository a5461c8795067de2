using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The last message of a device in short form.
/// </summary>
public class DeviceMessageData
{
    public string Id { get; set; }
    public string DeviceId { get; set; }
    public DateTime CreationTime { get; set; }
    public bool IgnitionOn { get; set; }
    public bool IsMoving { get; set; }
    public bool IsOnline { get; set; }
    public DeviceMessageGps Gps { get; set; }
    public DeviceMessageTelemetry Telemetry { get; set; }
}
