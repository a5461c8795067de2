/*
 * Installation normalization states held in a byte, 0 to 3; REGISTERED is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDeviceNormalizeInstallation : byte
    {
        REGISTERED = 0,
        DOING = 1,
        SUCCESS = 2,
        FAILED = 3
    }
}
