/*
 * Convoy reading kinds with explicit values 0 to 6; Hourmeter is zero and the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumConvoyItemType
    {
        Hourmeter = 0,

        Odometer = 1,

        InitialDiesel = 2,

        FinalDiesel = 3,

        Tacograph = 4,

        InitialOil = 5,

        FinalOil = 6
    }
}
