/*
 * Service channels numbered from 1. An unset field holds 0, which matches no member.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumServiceType
    {
        EMAIL     = 1,
        SMS       = 2,
        EVENT     = 3,
        LOCATION  = 4,
        POSITION  = 5
    }
}
