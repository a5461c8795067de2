/*
 * Hour-bank modes; NONE is zero, the default, and there are two counting options.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumBankOfHoursType
    {
        NONE = 0,
        CONSIDER_FIRST_HOURS = 1,
        CONSIDER_AFTER_SOME_HOURS = 2
    }
}
