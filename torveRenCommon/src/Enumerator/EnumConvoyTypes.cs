/*
 * Convoy item types with Portuguese labels and values 0 to 3; Lubricant is zero and the default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumConvoyTypes
    {
        [Description("Lubrificante")]
        Lubricant = 0,
        [Description("Produto")]
        Product = 1,
        [Description("Equipamento")]
        Equipment = 2,

        [Description("Galão")]
        Gallon = 3
    }
}
