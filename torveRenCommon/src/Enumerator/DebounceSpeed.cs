/*
 * Four debounce speed options, numbered 0 to 3 in declaration order.
 */
namespace _torveRen.Common.Enumerator
{
    public enum DebounceSpeed
    {
        DB_VEL_0,
        DB_VEL_5,
        DB_VEL_10,
        DB_VEL_15
    }
}
