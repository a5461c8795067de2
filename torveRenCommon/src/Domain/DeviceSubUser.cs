/*
 * A simple pair of nullable string key and value attached to a device.
 */
namespace _torveRen.Common.Domain;

public class DeviceSubUser {
    public string? Key { get; set; }
    public string? Value { get; set; }
}
