/*
 * Convoy approval states with Portuguese labels and values 0 to 3; default(EnumConvoyStatus) is
 * PENDING_MANAGER.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumConvoyStatus
    {
        [Description("Pendente Gerente")]
        PENDING_MANAGER = 0,

        [Description("Pendente Gestor")]
        PENDING_COORDINATOR = 1,

        [Description("Rejeitado")]
        REJECTED = 2,

        [Description("Finalizado")]
        FINISHED = 3
    }
}
