/*
 * Area kinds numbered 0 to 4. OUTROS is 0, so it is the default of an unset field.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumTypeArea
    {
        OUTROS          = 0,
        CERCA_VIRTUAL   = 1,
        REVENDA         = 2,
        GLOBAL          = 3,
        CIRCLE          = 4
    }
}
