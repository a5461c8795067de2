namespace _torveRen.Common.Maps
{
    /// <summary>
    /// Length units for distances: MILE (0, the default), NAUTICAL_MILES or KILOMETER.
    /// </summary>
    public enum UnitsOfLength
    {
        MILE                = 0,
        NAUTICAL_MILES      = 1,
        KILOMETER           = 2
    }
}
