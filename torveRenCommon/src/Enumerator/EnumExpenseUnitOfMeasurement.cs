/*
 * Five unit codes with explicit values 0 to 4; L is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumExpenseUnitOfMeasurement
    {
        L = 0,
        M = 1,
        M3 = 2,
        KG = 3,
        U = 4,
    }
}
