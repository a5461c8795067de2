/*
 * Tyre state: IN_USE (0, the default), STOCK (1) or GARBAGE (2).
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumTyreStatus
    {
        IN_USE = 0,
        STOCK = 1,
        GARBAGE = 2
    }
}
