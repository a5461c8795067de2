/*
 * Return states of an item from a service order, numbered 0 to 3. AWAITING is 0, so it is also the
 * default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumServiceOrderReturnStatus
    {
        AWAITING    = 0,
        RETURNED    = 1,
        DO_NOT_RETURN = 2,
        IN_USE = 3
    }
}
