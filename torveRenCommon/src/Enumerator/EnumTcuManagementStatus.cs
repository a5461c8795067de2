/*
 * Device management states numbered 1 to 7 with Portuguese labels, so 0 matches no member. ALL, at
 * 999, sits apart from the real states.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumTcuManagementStatus
    {
        [Description("Tcu em estoque")]
        IN_STOCK = 1,

        [Description("Tcu instalado, mas sem licença vinculada")]
        INSTALLED = 2,

        [Description("Tcu com licença ativada e válida")]
        ACTIVATED = 3,

        /// <summary>
        /// Its label groups expired and revoked licenses under this one state.
        /// </summary>
        [Description("Tcu com licença vencida/revogada")]
        BLOCKED = 4,

        [Description("Tcu danificada")]
        DAMAGED = 5,

        [Description("Tcu com Análise Pendente")]
        PENDING = 6,

        [Description("Tcu desinstalada")]
        UNINSTALLED = 7,

        [Description("Todas as TCUs")]
        ALL = 999
    }
}
