/*
 * Four error sources with explicit values 0 to 3; WEB_SITE is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumErrorType
    {
        WEB_SITE = 0,
        ALIVE = 1,
        JAVASCRIPT = 2,
        EMAIL = 3,
    }
}
