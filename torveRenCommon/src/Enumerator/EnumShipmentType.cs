/*
 * Shipment methods with Portuguese labels, numbered 0 to 3 in order. The STOCK label text ends
 * with a space, so an exact text comparison against it must include that space.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumShipmentType
    {
        [Description("Correios")]
        POST_OFFICE = 0,
        [Description("Transportadora")]
        SHIPPING_COMPANY = 1,
        [Description("Retirada")]
        WITHDRAWAL = 2,
        [Description("Estoque ")]
        STOCK = 3
    }
}
