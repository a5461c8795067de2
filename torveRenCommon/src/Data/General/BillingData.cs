/*
 * Gathers the settings for one billing run. These are the bank, the bill type and the payment
 * type, the installment options, the amounts, description and due time kept as strings, and a list
 * of device strings.
 */
using System.Collections.Generic;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Data.General;

public class BillingData
{
    public EnumBank Bank { get; set; }
    public EnumBillType Type { get; set; }
    public EnumBillPaymentType PaymentType { get; set; }
    public bool AllowInstallments { get; set; }
    public bool IsProduction { get; set; }
    public bool IsBulkEmission { get; set; }
    public int NumberOfInstallments { get; set; }
    public string Value { get; set; }
    public string ValueNf { get; set; }
    public string Description { get; set; }
    public string DueTime { get; set; }
    public List<string> Devices { get; set; }
}
