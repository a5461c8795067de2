/*
 * WhatsApp contact kinds with Portuguese labels. The numbering skips 1: USER (0) is followed by
 * MANUFACTURER (2), so casting 1 gives an unnamed value.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumTypeWhatsAppContact
    {
        [Description("Usuário comum")]
        USER = 0,
        [Description("Fabricante")]
        MANUFACTURER = 2,
        [Description("Usuário para testes")]
        TESTER = 3,
        [Description("Não é cliente")]
        NOTCLIENT = 4,
    }
}
