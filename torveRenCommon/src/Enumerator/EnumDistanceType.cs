/*
 * Distance units numbered 0 to 2 by position; KILOMETERS is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDistanceType
    {
        KILOMETERS,
        MILES,
        METERS
    }
}
