/*
 * Three driver states with explicit values 0 to 2; WORKING (0) is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDriverStatus
    {
        WORKING = 0,
        VACATION = 1,
        AWAY = 2
    }
}
