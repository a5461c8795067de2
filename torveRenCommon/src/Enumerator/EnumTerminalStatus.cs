/*
 * Terminal states numbered 1 to 8, so an unset field (0) matches no member.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumTerminalStatus
    {
        CREATED = 1,
        SUCCEEDED = 2,
        QUEED = 3,
        FAILED = 4,
        CANCELED = 5,
        SENT = 6,
        WAITING = 7,
        UNKNOWN = 8
    }
}
