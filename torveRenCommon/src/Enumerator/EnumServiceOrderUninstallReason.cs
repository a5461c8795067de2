/*
 * Reasons a client gives for uninstalling, numbered 0 to 6 in order, each with a Portuguese
 * display label in DescriptionAttribute. CHANGING_TO_ANOTHER_SYSTEM is 0, so a reason field left
 * unset reports that member and not "no reason".
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumServiceOrderUninstallReason
    {
        [Description("Trocando para concorrente")]
        CHANGING_TO_ANOTHER_SYSTEM      = 0,
        [Description("Insatisfeito com a TORVEREN")]
        DISSATISFIED_WITH_THE_SYSTEM    = 1,
        [Description("Desacordo comercial")]
        DISSATISFIED_WITH_COMERCIAL     = 2,
        [Description("Corte de custo")]
        COST_CUTTING                    = 3,
        [Description("Redução de frota")]
        FLEET_REDUCTION                 = 4,
        [Description("Veículo sofreu sinistro")]
        CLAIM                           = 5,
        [Description("Inadimplência/Financeiro")]
        FINANCIAL_DEFAULT               = 6
    }
}
