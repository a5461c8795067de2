namespace _torveRen.Common.Utilities
{
    /// <summary>
    /// E_SOUTH_AMERICA_STANDARD_TIME is 0, so every value maps to this zone by default.
    /// </summary>
    public enum EnumTimeZone
    {
        E_SOUTH_AMERICA_STANDARD_TIME = 0,
        Utc = 1,
        Italy = 2
    }
}
