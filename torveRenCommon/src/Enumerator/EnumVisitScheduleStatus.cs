namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Visit schedule states, numbered 0 to 2. ACTIVE is 0, so an unset schedule reads as active.
    /// </summary>
    public enum EnumVisitScheduleStatus
    {
        ACTIVE      = 0,
        INACTIVE    = 1,
        DELETED     = 2
    }
}
