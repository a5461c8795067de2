/*
 * Which document date a filter uses, with labels; REGISTRATION_DATE is zero and the default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumDocumentDateFilter
    {
        [Description("Data de registro")]
        REGISTRATION_DATE = 0,

        [Description("Data de vencimento")]
        DUE_DATE = 1
    }
}
