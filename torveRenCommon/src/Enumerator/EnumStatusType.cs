namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Three status categories numbered 0 to 2 in order. PROVIDER is the default of an unset field.
    /// </summary>
    public enum EnumStatusType
    {
        PROVIDER  = 0,
        MANUFACTURER   = 1,
        CARRIER   = 2
    }
}
