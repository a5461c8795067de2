/*
 * Four speed setting modes, values 0 to 3; NONE is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumFleetPolicySpeedSetting
    {
        NONE = 0,
        AUTOMATIC = 1,
        MANUAL = 2,
        HYBRID = 3
    }
}
