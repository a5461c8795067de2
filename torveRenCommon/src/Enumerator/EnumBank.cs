/*
 * Bank choices with display labels in Description attributes. Values 0 to 6 run in sequence, and
 * NONE sits apart at 99, which leaves 7 to 98 unused.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumBank
    {
        [Description("Banco do Brasil")]
        BANCO_DO_BRASIL = 0,

        [Description("Itaú")]
        ITAU = 1,

        [Description("Sicredi")]
        SICREDI = 2,

        [Description("Sicoob")]
        SICOOB = 3,

        [Description("Caixa")]
        CAIXA = 4,

        [Description("NBC")]
        NBC = 5,

        [Description("Bradesco")]
        BRADESCO = 6,

        [Description("Nenhum")] NONE = 99
    }
}
