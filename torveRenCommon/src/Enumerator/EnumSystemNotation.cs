/*
 * Named system notations with Portuguese descriptions. Values start at 10001, so
 * default(EnumSystemNotation), which is 0, matches no member.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumSystemNotation
    {
        [Description("Trabalhando")]
        WORKING = 10001,

        [Description("Deslocando/Manobra")]
        MOVING_MANEUVER = 10002,

        [Description("Parado")]
        STOPPED = 10003,

        [Description("Parado Desligado")]
        STOPPED_ENGINE_OFF = 10004
    }
}
