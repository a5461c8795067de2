/*
 * Document signing states numbered 1 to 7 with Portuguese names, so an unset field (0) matches
 * none. One name contains the accented letter Á, which C# identifiers allow.
 */
namespace _torveRen.Common.Gateway
{
    public enum D4SignDocumentStatus
    {
        PROCESSANDO = 1,
        AGUARDANDO_SIGNATÁRIOS = 2,
        AGUARDANDO_ASSINATURAS = 3,
        FINALIZADO = 4,
        ARQUIVADO = 5,
        CANCELADO = 6,
        EDITANDO = 7
    }
}
