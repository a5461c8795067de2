/*
 * Contract states stored in a byte, each with a Portuguese Description label and an explicit value
 * from 0 to 7. ACTIVE is zero, so default(EnumContractStatus) reads as active.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumContractStatus : byte
    {
        [Description("Ativo")]
        ACTIVE = 0,
        [Description("Aguardando assinatura")]
        AWAITING_SIGNATURE = 1,
        [Description("Gerar ordem de serviço")]
        CREATE_SERVICE_ORDER = 2,
        [Description("Aguardando cobrança")]
        AWAITING_BILL = 3,
        [Description("Em teste")]
        TESTING = 4,
        [Description("Deletado")]
        DELETED = 5,
        [Description("Arquivado")]
        ARCHIVED = 6,
        [Description("Aguardando assinatura")]
        AWAITING_SIGNATURE_REVIEW = 7
    }
}
