/*
 * Collapses each pair of state flags into one nullable answer, taking the plain property when it
 * is set and otherwise the Machine-prefixed one.
 */
namespace _torveRen.Common.Domain;

public static class DeviceMessageFlagExtensions
{
    public static bool? IsWorking(this DeviceMessageFlag flag)
    {
        // Null only when both are null.
        return flag.Working ?? flag.MachineWorking;
    }

    public static bool? IsManeuvering(this DeviceMessageFlag flag)
    {
        return flag.Maneuvering ?? flag.MachineManeuvering;
    }

    public static bool? IsIgnitionOn(this DeviceMessageFlag flag)
    {
        return flag.Ignition ?? flag.MachineIgnitionOn;
    }

    public static bool? IsMoving(this DeviceMessageFlag flag)
    {
        return flag.Moving ??  flag.MachineMoving;
    }
}
