/*
 * Solution kinds with Portuguese labels, matching EnumUserPlanType value for value.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum SolutionType
    {
        [Description("Telemetria")]
        TELEMETRY = 0,
        [Description("SaaS")]
        SAAS = 1,
        [Description("Multas")]
        FINES = 2
    }
}
