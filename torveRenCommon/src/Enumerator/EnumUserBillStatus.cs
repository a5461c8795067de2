/*
 * Billing warning stages. NONE is -1 rather than 0, so an unset field holds OK (0), not NONE. The
 * values 5 to 7 come after the warning sequence 1 to 4.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumUserBillStatus
    {
        NONE                    = -1,
        OK                      = 0,
        FIRST_WARNING_SMS_EMAIL = 1,
        SECOND_WARNING_CALL     = 2,
        BLOCK_WARNING_SMS_EMAIL = 3,
        BLOCKED                 = 4,
        SECOND_WARNING_CALL_DONE = 5,
        JUST_CREATE_TICKET = 6,
        Generated = 7
    }
}
