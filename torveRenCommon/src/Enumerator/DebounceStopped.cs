/*
 * Four debounce stopped options, numbered 0 to 3 in declaration order.
 */
namespace _torveRen.Common.Enumerator
{
    public enum DebounceStopped
    {
        DB_STP_5,
        DB_STP_10,
        DB_STP_15,
        DB_STP_20
    }
}
