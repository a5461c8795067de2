/*
 * Monthly query plans whose value equals the query count, from 2 to 4; there is no zero member.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumDebitType
    {
        [Description("2 Consultas mês")]
        _2_SEARCH = 2,

        [Description("3 Consultas mês")]
        _3_SEARCH = 3,

        [Description("4 Consultas mês")]
        _4_SEARCH = 4
    }
}
