/*
 * Vehicle categories with Portuguese display texts and explicit values 1 to 10. No member is 0, so
 * a default-initialised field of this type names no category, unlike EnumFipeSubType, whose NONE
 * is 0.
 */
using System.ComponentModel;


namespace _torveRen.Common.Enumerator
{
    public enum EnumFipeType
    {
        [Description("Carro")]
        CARROS = 1,
        [Description("Caminhão")]
        CAMINHOES = 2,
        [Description("Moto")]
        MOTOS = 3,
        [Description("Máquina Agrícola")]
        MAQUINA_AGRICOLA = 4,
        [Description("Implemento")]
        IMPLEMENTO = 5,
        [Description("Ônibus")]
        ONIBUS = 6,
        [Description("Carreta")]
        CARRETA = 7,
        [Description("Picape")]
        PICAPES = 8,
        [Description("Equipamento")]
        EQUIPAMENTOS = 9,
        [Description("Van")]
        VANS = 10
    }
}
