using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Stock item states numbered 0 to 6 in declaration order, each with a Portuguese label.
    /// AVAILABLE is 0, so an unset field holds it. PURCHASED has the highest value, 6, and is
    /// declared last.
    /// </summary>
    public enum EnumStockStatus
    {
        [Description("Disponível")]
        AVAILABLE   = 0,
        [Description("Em Trânsito")]
        IN_TRANSIT  = 1,
        [Description("Técnico")]
        INSTALLER   = 2,
        [Description("Instalado")]
        INSTALLED  = 3,
        [Description("Retornado")]
        RETURNED   = 4,
        [Description("Descartado")]
        DISCARDED  = 5,
        [Description("Comprado")]
        PURCHASED  = 6

    }
}
