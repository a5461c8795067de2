/*
 * Lifecycle states of a service order, each with a Portuguese label. The members are declared in a
 * different order from their numbers; for example, IN_PRODUCTION is 9 but is listed second.
 * Sorting by value therefore does not follow the listed sequence. NEW_REQUEST is 0 and so is the
 * default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumServiceOrderStatus
    {
        [Description("Nova solicitação")]
        NEW_REQUEST         = 0,
        [Description("Em produção")]
        IN_PRODUCTION       = 9,
        [Description("Agendado")]
        SCHEDULED           = 7,
        [Description("Teste iniciado")]
        TEST_STARTED        = 1,
        [Description("Revisão suporte")]
        REVIEW_SUPPORT      = 3,
        [Description("Revisão estoque")]
        REVIEW_STOCK        = 10,
        [Description("Faturamento")]
        INVOICING           = 4,
        [Description("Finalizado")]
        FINISH              = 5,
        [Description("Cancelado")]
        CANCELLED           = 6,
        [Description("Improdutiva")]
        UNPRODUCTIVE        = 11,
        
        /// <summary>
        /// VERIFY_PLAN keeps the number 8 but carries ObsoleteAttribute. Code that names it gets a
        /// compiler warning, while a stored 8 still converts to this member.
        /// </summary>
        [Description("Verificar plano")]
        [System.Obsolete]
        VERIFY_PLAN         = 8,
        [Description("Aguardando cliente")]
        WITHOUT_PREDICTION  = 2,
        [Description("Pronto para retirada")]
        READY_TO_UNINSTALL  = 12,
    }
}
