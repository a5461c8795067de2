namespace _torveRen.Common.Utilities
{
    /// <summary>
    /// Look-back intervals numbered 0 to 3. The same names sit one higher in EnumIntervalNew, so
    /// convert between the two by name, not by number.
    /// </summary>
    public enum EnumInterval
    {
        LAST_DAY = 0,

        LAST_WEEK = 1,

        LAST_FIFTEEN_DAYS = 2,

        LAST_MONTH = 3
    }
}
