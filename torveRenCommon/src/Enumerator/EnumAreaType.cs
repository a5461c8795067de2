/*
 * Area shapes: CIRCLE is zero, the default, and POLYGON is one.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumAreaType
    {
        CIRCLE = 0,
        POLYGON = 1
    }
}
