/*
 * Repeat rules for visit schedules: DAILY (0, the default), WEEKLY, MONTHLY, or ONCE_AT for a
 * single occurrence.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumVisitSchedulePeriodicity
    {
        DAILY       = 0,
        WEEKLY      = 1,
        MONTHLY     = 2,
        ONCE_AT     = 3
    }
}
