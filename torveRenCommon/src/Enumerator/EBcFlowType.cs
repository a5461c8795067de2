/*
 * Flow states get implicit values 0 to 6 in order, so reordering members changes their values.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EBcFlowType
    {
        SYNCHRONIZED,
        LOGIN,
        INCREMENT_INDEX,
        INCREMENT_ATTEMPT_ON_FAIL,
        ATTEMPTS_EXPIRED_ON_FAIL,
        PACKAGE_INDEX_INVALID,
        OVERFLOW
    }
}
