/*
 * Currencies whose values are ISO 4217 numeric codes; for example, (int)EnumCurrency.BRL is 986.
 * The value 0 matches no member.
 */
namespace _torveRen.Common.Gateway
{
    public enum EnumCurrency
    {
        BRL = 986,
        USD = 840,
        EUR = 978,
        GBP = 826
    }
}
