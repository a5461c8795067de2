/*
 * Tax regimes numbered 0 to 7 in order. Each label spells the member name in readable form.
 * LUCRO_REAL is 0, so an unset field selects it.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumUserTax
    {

        [Description("Lucro Real")]
        LUCRO_REAL = 0,

        [Description("Lucro Presumido")]
        LUCRO_PRESUMIDO = 1,

        [Description("Simples")]
        SIMPLES = 2,

        [Description("Simples Nacional Excesso")]
        SIMPLES_NACIONAL_EXCESSO = 3,

        [Description("Arbitrado")]
        ARBITRADO = 4,

        [Description("Imunes")]
        IMUNES = 5,

        [Description("Isentas")]
        ISENTAS = 6,

        [Description("PF")]
        PF = 7,


    }
}
