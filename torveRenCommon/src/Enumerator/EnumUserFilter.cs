/*
 * User list filter choices, numbered 0 to 2. ALL is 0, so it is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumUserFilter
    {
        ALL = 0,
        ACTIVE = 1,
        RESTRICTION = 2,
    }
}
