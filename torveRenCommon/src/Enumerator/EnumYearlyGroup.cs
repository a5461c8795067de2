namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Yearly grouping choice: NONE (0, the default), by MODEL (1) or by GROUP (2).
    /// </summary>
    public enum EnumYearlyGroup
    {
        NONE    = 0,
        MODEL   = 1,
        GROUP   = 2
    }
}
