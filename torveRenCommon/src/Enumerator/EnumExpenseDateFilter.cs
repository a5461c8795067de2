/*
 * Seven expense date fields with explicit values 0 to 6; REGISTRATION_DATE is 0, the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumExpenseDateFilter
    {
        REGISTRATION_DATE = 0,
        APPEAL_DATE = 1,
        DRIVER_PRESENTED_DATE = 2,
        PAYMENT_DATE = 3,
        DUE_DATE = 4,
        CREATION_TIME = 5,
        DRIVER_CHARGED_DATE = 6
    }
}
