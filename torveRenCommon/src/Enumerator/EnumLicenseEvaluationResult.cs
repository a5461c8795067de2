/*
 * Lists the possible outcomes of evaluating a license, each with a Portuguese display text via
 * DescriptionAttribute. Code that stores these as numbers relies on the explicit values 0 to 5.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumLicenseEvaluationResult
    {
        [Description("Ativa")]
        ACTIVE = 0,

        [Description("Ativa com substituição programada")]
        ACTIVE_WITH_SCHEDULED_REPLACEMENT = 1,

        [Description("Substituída")]
        EXPIRED_AND_REPLACED = 2,

        [Description("Expirada")]
        EXPIRED = 3,

        [Description("Bloqueada/revogada")]
        REVOKED = 4,

        [Description("Não processado")]
        UNPROCESSED = 5
    }
}
