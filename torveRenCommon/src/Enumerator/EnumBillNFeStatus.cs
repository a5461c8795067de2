/*
 * Invoice status codes; NONE is zero, so it is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumBillNFeStatus
    {
        NONE = 0,
        CREATED = 1,
        DO_NOT_CREATE = 2
    }
}
