/*
 * Diagnostic filter choices with Portuguese labels, explicit values 1 to 9 and no zero member, so
 * default(EnumDiagnosticFilter) is an unnamed value that matches no filter.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumDiagnosticFilter
    {
        [Description("Sinal")]
        SINAL = 1,
        [Description("Lora")]
        LORA = 2,
        [Description("Gps")]
        GPS = 3,
        [Description("Bloqueio")]
        BLOQUEIO = 4,
        [Description("Bateria")]
        BATERIA = 5,
        [Description("Ignição")]
        IGNICAO = 6,
        [Description("Rfid")]
        RFID = 7,
        [Description("Can")]
        CAN = 8,
        [Description("Comando Odômetro")]
        COMANDO_ODOMETRO = 9
    }
}
