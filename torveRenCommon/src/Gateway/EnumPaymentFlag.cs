/*
 * Card brands numbered 1 to 5, with NONE (0) meaning no brand; NONE is also the default.
 */
namespace _torveRen.Common.Gateway
{
    public enum EnumPaymentFlag
    {
        NONE = 0,
        VISA = 1,
        MASTERCARD = 2,
        ELO = 3,
        DINERS = 4,
        DISCOVER = 5
    }
}
