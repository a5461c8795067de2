/*
 * Package type codes held in a byte. Members are declared out of numeric order, so each value is
 * set explicitly, and UNKNOWN takes 0xFF.
 */
namespace _torveRen.Common.Enumerator
{
    //Pacotes rastreador como Servidor TCP
    public enum EBelbeVikPackage : byte
    {
        UNKNOWN = 0xFF,
        STATUS = 0x03,
        LOGIN = 0x01,
        TRACE = 0x04,
        SYNC = 0x05,
        PCK_REQ_ERROR = 0x09,
        CMD_REQ_TRACE = 0x06,
        CMD_REQ_FRAME = 0x07,
        CMD_REQ_LOG = 0x08,
        CMD_IP_UPDATE = 0x0C,
        CMD_TCP_CONNECT_NOW = 0x13,
        EXPIRED_KEY = 0x1E
    }
}
