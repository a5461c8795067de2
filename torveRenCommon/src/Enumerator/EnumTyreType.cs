/*
 * Tyre conditions with Portuguese labels, numbered 0 to 3 in order. NEW is 0, so an unset field
 * reads as a new tyre.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumTyreType
    {
        [Description("Novo")]
        NEW         = 0,
        [Description("Recapado")]
        RECLAIMED   = 1,
        [Description("Meia vida")]
        HALF_LIFE   = 2,
        [Description("Frisado")]
        RIBBED      = 3
    }
}
