/*
 * Lifecycle codes for commands, 0 to 12, each with a Portuguese Description label for display.
 * WAITTING_RESPONSE is zero, so it is the default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// CommandStatus: 0, Aguardando resposta; 1, Enviado; 2, Tentativa excedida; 3, Expirado
    /// </summary>
    public enum EnumCommandStatus
    {
        [Description("Aguardando resposta")]
        WAITTING_RESPONSE = 0,

        [Description("Enviado")]
        COMMAND_SENT = 1,

        [Description("Tentativa excedida")]
        ATTEMPTS_EXCEED = 2,

        [Description("Expirado")]
        COMMAND_EXPIRED = 3,
         
        /// <summary>
        /// Values from here to 12 are explicit and contiguous, so the next member can take 13
        /// without clashing with an existing code.
        /// </summary>
        [Description("Cancelado")]
        COMMAND_CANCELLED = 4,

        [Description("Confirmado")]
        COMMAND_CONFIRMED = 5,

        [Description("Inválido")]
        XML_INVALID = 6,

        [Description("Confirmado por aplicativo")]
        TABLET_CONFIRMATION = 7,

        [Description("Erro")]
        COMMAND_ERROR = 8,

        [Description("Tempo mínimo de uma hora para próximo reset não atingido")]
        MINIMUM_INTERVAL_NOT_RECHEADED = 9,

        [Description("Aguardando ignição")]
        WAITING_IGNITION = 10,
        [Description("Pronto para ser enviado")]
        READY_TO_BE_SENT = 11,

        [Description("Enviado por SMS")]
        SEND_BY_SMS = 12
    }
}
