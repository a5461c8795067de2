/*
 * Four SIM card filter states, values 0 to 3; RESTRICTION is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumFilterSimcardSituation
    {
        RESTRICTION = 0,
        STOCK = 1,
        STOCK_DEVICE = 2,
        NORMAL = 3
    }
}
