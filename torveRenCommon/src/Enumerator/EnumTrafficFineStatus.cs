/*
 * Traffic fine states, numbered 0 to 5 in order, with Portuguese display labels. Opened is 0, so
 * it is the state of any fine whose status was never set.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumTrafficFineStatus
    {
        [Description("Em aberto")]
        Opened = 0,

        [Description("Pago")]
        Paid = 1,

        [Description("Vencido")]
        Expired = 2,

        [Description("Cancelado")]
        Canceled = 3,

        [Description("Indisponível")]
        NotAvailable = 4,

        [Description("Prescrito")]
        Prescribed = 5,
    }
}
