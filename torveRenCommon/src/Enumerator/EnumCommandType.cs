/*
 * Command kinds numbered 0 to 5 by position, so reordering members changes their values.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumCommandType
    {
        BUZZER,
        BLOCKER,
        IDENTIFICATION,
        EMERGENCYMODE,
        ANTITHEFT,
        PERIODOFMOVIMENT
    }
}
