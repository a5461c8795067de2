/*
 * License states numbered 1 to 5 with Portuguese labels, so an unset field (0) matches none of
 * them. ALL, at 999, lies outside that run; its label stands for every license rather than one
 * state.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumTcuLicensingStatus
    {
        [Description("Emitida/Criada")]
        ISSUED = 1,

        [Description("Ativa/Vinculada a uma Máquina")]
        ACTIVE = 2,

        [Description("Expirada/Fora de validade")]
        EXPIRED = 3,

        [Description("Revogada/Anulada/Excluída")]
        REVOKED = 4,

        [Description("Na fila/Aguardando o fim da licença ativa")]
        QUEUED = 5,

        [Description("Todas as licenças")]
        ALL = 999
    }
}
