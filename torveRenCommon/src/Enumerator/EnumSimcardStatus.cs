namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// SIM card states. The numbering has gaps (1 and 4 to 8 are unused), so casting one of those
    /// numbers gives an unnamed value. ACTIVE is 0 and is the default.
    /// </summary>
    public enum EnumSimcardStatus
    {
        ACTIVE       = 0,
        CANCELLED    = 2,
        UNKNOWN      = 3,
        SUSPENSION = 9,
        SCREENING = 10,
        CANCEL_ADVANCE = 11
    }
}
