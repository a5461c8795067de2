/*
 * Lists four ticket kinds, with explicit values from zero to three.
 */
namespace _torveRen.Data.Proxies.General
{
    public enum EnumTicketList
    {
        FATURA_CANCELADA = 0,
        PAGAMENTO_PENDENTE = 1,
        USUARIO_ATUALIZADO = 2,
        RASTREADOR_DIAGNOSTICO = 3
    }
}
