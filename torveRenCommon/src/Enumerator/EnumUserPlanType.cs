/*
 * User plan kinds numbered 0 to 2 with Portuguese labels. The same names, numbers and labels
 * appear in SolutionType.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumUserPlanType
    {
        [Description("Telemetria")]
        TELEMETRY = 0,
        [Description("SaaS")]
        SAAS      = 1,
        [Description("Multas")]
        FINES     = 2
    }
}
