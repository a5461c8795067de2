namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Checklist states numbered 1 to 5. The default, 0, matches no member, so an unset status can
    /// be told apart from a set one.
    /// </summary>
    public enum EnumStatusCheckList
    {
        Opened = 1,
        Review = 2,
        Rejected = 3,
        Done = 4,
        Deleted = 5
    }
}
