/*
 * Contract kinds held in a byte, with explicit values 0 to 7; NONE is zero, the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumContractType : byte
    {
        NONE = 0,
        PURCHASE = 1,
        LENDING = 2,
        SERVICE = 3,
        TEST = 4,
        PURCHASE_MOBILE_SATELITAL = 5,
        LENDING_MONITORING = 6,
        LENDING_MOVIDA = 7,
    }
}
