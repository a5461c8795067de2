/*
 * Address kinds. Values start at 1, so the default zero names no member.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumAddressType
    {
        HOME = 1,
        WORK = 2,
        Billing = 3
    }
}
