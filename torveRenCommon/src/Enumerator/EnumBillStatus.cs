/*
 * Bill states numbered 0 to 6; SUBMITTED is zero and therefore the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumBillStatus
    {
        SUBMITTED = 0,

        PENDING = 1,

        ACCEPTED = 2,

        CANCELLED = 3,

        AWAITING_BULK_SENDING = 4,

        AWAITING_BULK_RETURN = 5,

        AWAITING_INVOICE = 6
    }
}
