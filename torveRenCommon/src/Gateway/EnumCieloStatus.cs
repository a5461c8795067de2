/*
 * Transaction states of a card payment, numbered 0 to 9 in order, with ERROR set apart at 99.
 * CREATED is 0, so it is the default.
 */
namespace _torveRen.Common.Gateway
{
    public enum EnumCieloStatus
    {
        CREATED = 0,
        IN_PROGRESS = 1,
        AUTHENTICATED = 2,
        NOT_AUTHENTICATED = 3,
        AUTHORIZED_OR_PENDING_TO_CAPTURE = 4,
        NOT_AUTHORIZED = 5,
        CAPTURED = 6,
        NOT_CAPTURED = 7,
        CANCELLED = 8,
        IN_AUTHENTICATION = 9,
        ERROR = 99
    }
}
