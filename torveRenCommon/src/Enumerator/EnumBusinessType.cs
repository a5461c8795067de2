/*
 * Business sectors with Portuguese labels. Only NONE has an explicit value; the rest take 1 to 4
 * by position, so inserting a member shifts them.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumBusinessType
    {
        [Description("Nenhum")]
        NONE = 0,
        [Description("Cana de Açúcar")]
        SUGAR_CANE,
        [Description("Aluguel de Carro")]
        RENTAL_CAR,
        [Description("Distribuidor")]
        CTA_DISTRIBUTOR,
        [Description("Controle de Riscos")]
        RISK_MANAGER
    }
}
