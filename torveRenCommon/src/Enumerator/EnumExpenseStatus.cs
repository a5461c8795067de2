/*
 * Statuses start at 1, so a default 0 matches no member.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumExpenseStatus
    {
        OPENED = 1,
        PAID = 2,
        PAID_WAITING_RECEIPT = 3
    }
}
