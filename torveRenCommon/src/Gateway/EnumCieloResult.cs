/*
 * Result codes of a card payment gateway, grouped by tens: 0 is success, 1 to 3 are request,
 * credential and transaction-lookup errors, 10 to 18 are authorization input errors, 20 to 25 are
 * authorization state, 30 to 33 are capture, 40 to 42 are cancellation, and 97 to 99 cover
 * unavailability, timeout and a generic error. A code received as a number converts directly; an
 * unknown number gives an unnamed value.
 */
namespace _torveRen.Common.Gateway
{
    public enum EnumCieloResult
    {
        SUCCESS = 0,
        MESSAGE_INVALID = 1,
        CREDENCIAL_INVALID = 2,
        TRANSACTION_NON_EXISTENT = 3,
        TRANSACTION_INCONSISTENT = 10,
        MODE_NOT_ENABLE = 11,
        NUMBER_INSTALMENTS_INVALID = 12,
        FLAG_AUTHORATION_INVALID = 13,
        AUTHORATION_DIRECTLY_INVALID = 14,
        AUTHORATION_DIRECTLY_WITHOUT_CARD = 15,
        TID_INVALID = 16,
        SECURITY_CODE_MISSING = 17,
        SECURITY_CODE_INCONSISTENT = 18,
        STATUS_DO_NOT_ALLOW_AUTHORIZATION = 20,
        AUTHORIZATION_EXPIRED = 21,
        AUTHORIZATION_NOT_ALLOWED = 25,
        STATUS_INVALID_FOR_CAPTURE = 30,
        CAPTURE_TIME_EXPIRED = 31,
        CAPTURE_VALUE_INVALID = 32,
        FAILURE_TO_CAPTURE = 33,
        TIME_TO_CANCEL_EXPIRED = 40,
        STATUS_NOT_ALLOWED_TO_CANCEL = 41,
        FAILURE_TO_CANCEL = 42,
        SYSTEM_UNAVAILABLE = 97,
        TIMEOUT = 98,
        ERROR = 99,
    }
}
