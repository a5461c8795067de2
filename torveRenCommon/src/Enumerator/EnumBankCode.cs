/*
 * Codes ANNUAL, MONTHLY and TEST, with explicit values 0 to 2.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumBankCode
    {
        ANNUAL = 0,
        MONTHLY = 1,
        TEST = 2
    }
}
