/*
 * Checklist repeat schedules with explicit values 0 to 4; DAILY is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumChecklistPeriodicityType
    {
        DAILY = 0,

        WEEKLY = 1,

        MONTHLY = 2,

        AFTER_DONE = 3,

        DAILY_BY_DRIVER = 4
    }
}
