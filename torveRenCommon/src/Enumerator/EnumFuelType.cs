/*
 * Eight fuel kinds with explicit values 0 to 7; NONE (0) is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumFuelType 
    {
        NONE = 0,
        ETANOL = 1,
        GASOLINA = 2,
        DIESEL = 3,
        FLEX = 4,
        GNV = 5,
        BATTERY = 6,
        HIBRID = 7
    }
}
