/*
 * Lists the reasons a service order can be rescheduled. Each reason has a fixed integer from 0 to
 * 11 and a Portuguese display label held in DescriptionAttribute. The numbers run in declaration
 * order with no gaps, so a stored number maps straight back to one member.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumServiceOrderReschedulingReasons
    {
        [Description("Veiculos inexistente")]
        VEHICLES_UNAVAILABLE    = 0,
        [Description("Cliente sem disponibilidade de agenda")]
        CLIENT_UNAVAILABLE      = 1,
        [Description("Cliente relatou que não é o acordado comercialmente")]
        CLIENT_DISAGREEMENT     = 2,
        [Description("Sem tecnico na região")]
        NO_TECHNICIAN_AVAILABLE   = 3,
        [Description("Cliente não responde")]
        CLIENT_NOT_RESPONDING   = 4,
        [Description("Solicitado apoio comercial")]
        COMMERCIAL_SUPPORT_REQUESTED = 5,
        [Description("Comercial fazer intermediação")]
        COMMERCIAL_INTERMEDIATION = 6,
        [Description("Sem retorno comercial")]
        NO_COMMERCIAL_RESPONSE  = 7,
        [Description("Agendado")]
        SCHEDULED               = 8,
        [Description("Reagendado Cliente")]
        RESCHEDULED_CLIENT      = 9,
        [Description("Reagendado Técnico")]
        RESCHEDULED_INSTALLER = 10,
        /// <summary>
        /// WITHOUT_STOCK has the highest value, 11. A new reason should take a new number and not
        /// reuse an old one, because a persisted value keeps its meaning only while the numbers
        /// stay fixed.
        /// </summary>
        [Description("Sem equipamento em estoque")]
        WITHOUT_STOCK           = 11
    }
}
