/*
 * Two expense kinds; VARIABLE is 0, so it is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumExpenseType
    {
        VARIABLE = 0,
        FIXED = 1
    }
}
