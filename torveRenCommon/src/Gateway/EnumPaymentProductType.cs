/*
 * Payment product kinds: CASH (1) or INSTALMENT (2). The value 0 matches neither.
 */
namespace _torveRen.Common.Gateway
{
    public enum EnumPaymentProductType
    {
        CASH = 1,
        INSTALMENT = 2
    }
}
