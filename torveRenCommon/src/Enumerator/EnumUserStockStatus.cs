/*
 * Stock states of a user's item: STOCK (0, the default), IN_USE (1) or DISCARDED (2), with
 * Portuguese labels.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumUserStockStatus
    {
        [Description("Estoque")]
        STOCK = 0,
        [Description("Em Uso")]
        IN_USE = 1,
        [Description("Descartado")]
        DISCARDED = 2
    }
}
