/*
 * Payment methods numbered 1 to 7, so an unset field (0) matches no member.
 */
namespace _torveRen.Common.Gateway
{
    public enum EnumPaymentType
    {
        CASH = 1,
        CREDIT_CARD = 2,
        BOLETO = 3,
        DEPOSIT = 4,
        CHECK = 5,
        TRANSFER = 6,
        BANK_DROP = 7
    }
}
