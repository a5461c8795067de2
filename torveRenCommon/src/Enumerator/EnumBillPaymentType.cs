/*
 * Payment methods with Portuguese Description labels, numbered 0 to 3 in declaration order.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumBillPaymentType
    {
        [Description("Boleto")] BILLET = 0,
        [Description("Cartão de Crédito")] CREDIT_CARD = 1,
        [Description("Dinheiro")] MONEY = 2,
        [Description("Depósito")] DEPOSIT = 3,
    }
}
