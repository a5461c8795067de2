/*
 * Application kinds: FLEET_APP is zero, the default, and DRIVER_APP is one.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumAppType
    {
        FLEET_APP = 0,
        DRIVER_APP = 1
    }
}
