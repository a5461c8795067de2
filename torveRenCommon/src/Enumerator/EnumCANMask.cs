/*
 * CAN mask choices with Description labels, values 1 to 9 and no zero member, so
 * default(EnumCANMask) is an unnamed value. Two generic masks come first, and the rest name
 * vehicle models.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumCANMask
    {
        [Description("OBD Padrão")]
        STANDARD = 1,

        [Description("OBD Extended")]
        EXTENDED = 2,

        [Description("Fiat Argo")]
        FIAT_ARGO = 3,

        [Description("Fiat Strada")]
        FIAT_STRADA = 4,

        [Description("Fiat Doblo")]
        FIAT_DOBLO = 5,

        [Description("Peugeout Expert")]
        PEUGEOUT_EXPERT = 6,

        [Description("Renault")]
        RENAULT_DUSTER = 7,

        [Description("Toyota Hilux")]
        TOYOTA_HILUX = 8,

        [Description("Chevrolet S10")]
        CHEVROLET_S10 = 9,

    }
}
