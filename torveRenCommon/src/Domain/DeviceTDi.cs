/*
 * Holds a DeviceTDi unit's serial number, version and ping, plus 64-bit values for A232, B232,
 * acceleration and deceleration.
 */
namespace _torveRen.Common.Domain;

public class DeviceTDi {
    public string? SerialNumber { get; set; }
    public string? Version { get; set; }
    public int Ping { get; set; }

    public long A232 { get; set; }

    public long B232 { get; set; }

    public long Acceleration { get; set; }

    public long Deceleration { get; set; }
}
