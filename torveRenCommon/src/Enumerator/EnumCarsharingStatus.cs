/*
 * Booking states with Portuguese labels, numbered 0 to 3 by position; OPEN is zero and the
 * default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumCarsharingStatus
    {
        [Description("Disponível")]
        OPEN,
        [Description("Em uso")]
        IN_USE,
        [Description("Finalizado")]
        FINISHED,
        [Description("Deletado")]
        DELETED
    }
}
