/*
 * What a payment is for: OTHER (0, the default), BILL or SMS.
 */
namespace _torveRen.Common.Gateway
{
    public enum EnumPaymentSection
    {
        OTHER = 0,
        BILL = 1,
        SMS = 2
    }
}
