/*
 * Three sizes with explicit values 0 to 2; FINE (0) is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDropSize
    {
        FINE = 0,
        MEDIUM = 1,
        LARGE = 2
    }
}
