/*
 * Represents one reconciliation entry with its bank, origin, lot, document, category and debit
 * flags. The amount is stored as an integer number of hundredths.
 */
using System;
using System.Globalization;

namespace _torveRen.Common.Data.General;

public class CompanyConciliationData
{
    public string Id { get; set; }
    public string CategoryId { get; set; }
    public string CategoryName { get; set; }
    public int Bank { get; set; }
    public string Origin { get; set; }
    public string Lot { get; set; }
    public string Document { get; set; }
    public string Code { get; set; }
    public string Guid { get; set; }
    public string Description { get; set; }
    public int Value { get; set; }

    /// <summary>
    /// Divides by 100 as a decimal and formats the result as pt-BR currency. Example: Value 123456
    /// becomes 1.234,56 with the real symbol.
    /// </summary>
    public string ValueFormatted => ((decimal)Value / 100).ToString("C",
        CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

    public bool IsDebit { get; set; }
    public bool DoNotAccount { get; set; }
    public string Observation { get; set; }
    public DateTime Date { get; set; }
}
