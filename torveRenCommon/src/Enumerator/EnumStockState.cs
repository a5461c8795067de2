using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Whether stock is new (0, the default) or returned (1), with Portuguese labels for display.
    /// </summary>
    public enum EnumStockState
    {
        [Description("Novo")]
        NEW         = 0,
        [Description("Retornado")]
        RETURNED    = 1
    }
}
