/*
 * Temperature reading states: NORMAL (0, the default), or which of the two limits was passed.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumTemperatureStatus
    {
        NORMAL = 0,
        MAX_EXCEEDED = 1,
        MIN_EXCEEDED = 2
    }
}
