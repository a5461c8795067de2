/*
 * Holds the serial number and version string of a DeviceTCom unit.
 */
namespace _torveRen.Common.Domain;

public class DeviceTCom {
    public string? SerialNumber { get; set; }
    public string? Version { get; set; }
}
