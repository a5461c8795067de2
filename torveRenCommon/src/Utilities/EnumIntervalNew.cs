namespace _torveRen.Common.Utilities
{
    /// <summary>
    /// Look-back intervals with TODAY at 0. This shifts each shared name one above its value in
    /// EnumInterval; for example, LAST_WEEK is 2 here and 1 there.
    /// </summary>
    public enum EnumIntervalNew
    {
        TODAY = 0,

        LAST_DAY = 1,

        LAST_WEEK = 2,

        LAST_FIFTEEN_DAYS = 3,

        LAST_MONTH = 4
    }
}
