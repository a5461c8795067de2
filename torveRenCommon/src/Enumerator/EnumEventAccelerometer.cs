/*
 * Accelerometer event kinds 0 to 4; NONE (0) is the default of an unset field.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumEventAccelerometer
    {
        NONE = 0,
        CRASH = 1,
        ACCELERATION = 2,
        BRAKE = 3,
        CURVE = 4
    }
}
