namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Origin of a record: WEB_SITE (0, also the default) or ALIVE (1).
    /// </summary>
    public enum EnumSourceType
    {
        WEB_SITE    = 0,
        ALIVE       = 1
    }
}
