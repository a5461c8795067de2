/*
 * Tyre position. The left and right sides each have plain, external and internal forms (left 1 to
 * 3, right 4 to 6). STEP is 7 and NONE is 0.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumTyrePosition
    {
        NONE            = 0,
        LEFT            = 1,
        LEFT_EXTERNAL   = 2,
        LEFT_INTERNAL   = 3,
        RIGHT           = 4,
        RIGHT_EXTERNAL  = 5,
        RIGHT_INTERNAL  = 6,
        STEP            = 7
    }
}
