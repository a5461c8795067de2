namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// SMS delivery states with byte as the underlying type, so every value must fit in 0 to 255.
    /// The default, 0, names no member.
    /// </summary>
    public enum EnumSmsStatus : byte
    {
        SENT    = 1,
        ERROR   = 7,
        TO_BE_SENT = 99
    }
}
