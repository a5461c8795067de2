using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Domain;

public static class NotationUtil
{
    /// <summary>
    /// The codes of the notations the system writes by itself, from EnumSystemNotation.
    /// </summary>
    public enum AutomaticNotation
    {
        VehicleStoppedAutomatic = (int)EnumSystemNotation.STOPPED,
        VehicleMovedAutomatic = (int)EnumSystemNotation.MOVING_MANEUVER
    }
}
