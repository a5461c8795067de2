/*
 * Units of measure, numbered 0 to 3. LITERS is 0, so it is the default of an unset field.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumUnitMeasure
    {
        LITERS  = 0,
        KILOS   = 1,
        GRAMS   = 2,
        MILLILITER   = 3,
    }
}
