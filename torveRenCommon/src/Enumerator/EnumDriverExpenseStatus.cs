/*
 * Expense states numbered 0 to 2 by position; OPENED is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDriverExpenseStatus
    {
        OPENED,
        FINISHED,
        DELETED 
    }
}
