/*
 * Shape of a transit-time area: CIRCLE (0, the default) or POLYGON (1).
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumTransitTimeAreaType
    {
        CIRCLE = 0,

        POLYGON = 1,
    }
}
