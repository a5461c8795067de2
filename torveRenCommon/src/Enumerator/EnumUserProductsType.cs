/*
 * Product kinds: OTHERS (0, the default) or FUEL (1), with Portuguese labels.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumUserProductsType
    {
        [Description("Outros")]
        OTHERS = 0,
        [Description("Combustível")]
        FUEL = 1,
    }
}
