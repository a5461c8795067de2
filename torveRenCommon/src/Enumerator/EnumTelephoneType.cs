/*
 * Telephone kinds numbered 1 to 5 with Portuguese labels, so 0 matches no member. Going by their
 * labels, the last two mark contacts for critical alerts and for telemetry license expiry.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumTelephoneType
    {
        [Description("Casa")]
        HOME        = 1,
        [Description("Celular")]
        MOBILE      = 2,
        [Description("Trabalho")]
        WORK        = 3,
        [Description("Contato crítico")]
        CriticalContact = 4,
        [Description("Expiração de licença de telemetria")]
        TelemetryLicenseExpiration = 5
    }
}
