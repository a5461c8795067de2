/*
 * Two event field kinds, set explicitly: SPN is zero and FMI is one.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDm1EventType
    {
        SPN = 0,
        FMI = 1
    }
}
