/*
 * Scheduling states of a service order, each with a Portuguese label. The values 0 to 3 follow
 * declaration order. IN_TRANSIT is 0, so it is the default of an unset field.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumServiceOrderScheduleStatus
    {
        [Description("Em transito")]
        IN_TRANSIT      = 0,
        [Description("Aguardando agendamento")]
        AWAITING        = 1,
        [Description("Sem previsão")]
        SCHEDULED       = 2,
        [Description("Agendado")]
        CONFIRMED       = 3,
        
    }
}
