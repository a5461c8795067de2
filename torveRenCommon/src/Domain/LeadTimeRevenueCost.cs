/*
 * Holds the cost and revenue parameters for a trip as nullable integers, omitted from MongoDB when
 * null. Each formatted property passes its value through IntToDouble and renders the result as
 * pt-BR currency. A missing value yields an empty string rather than a zero amount, so a blank
 * cell can be told apart from a real zero. All formatted properties use the same pattern, and a
 * new field needs its own stored property and formatted counterpart.
 */
using System.Globalization;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class LeadTimeRevenueCost
{
    /// <summary>
    /// AverageDeliveryTime has no formatted counterpart below and is exposed only as the raw
    /// integer.
    /// </summary>
    [BsonIgnoreIfNull]
    public int? AverageDeliveryTime { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueUnloadingCost { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueAnnualIPVACost { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueAnnualInsuranceCost { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueAnnualTrackingCost { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueHourlyChargeCost { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueHourlySalaryCost { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueSimpleDailyCost { get; set; }

    [BsonIgnoreIfNull]
    public int? ValueCompositeDailyCost { get; set; }

    [BsonIgnoreIfNull]
    public int? FuelValue { get; set; }

    [BsonIgnoreIfNull]
    public int? AveraKmlValue { get; set; }


    /// <summary>
    /// The HasValue check must come first, because reading Value on a null field throws. For
    /// example, ValueUnloadingCost null gives "" while any set value goes through IntToDouble
    /// before currency formatting.
    /// </summary>
    [BsonIgnore]
    public string ValueUnloadingCostFormatted => ValueUnloadingCost.HasValue ? ValueUnloadingCost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string ValueAnnualIPVACostFormatted => ValueAnnualIPVACost.HasValue ? ValueAnnualIPVACost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string ValueAnnualInsuranceCostFormatted => ValueAnnualInsuranceCost.HasValue ? ValueAnnualInsuranceCost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string ValueAnnualTrackingCostFormatted => ValueAnnualTrackingCost.HasValue ? ValueAnnualTrackingCost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string ValueHourlyChargeCostFormatted => ValueHourlyChargeCost.HasValue ? ValueHourlyChargeCost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string ValueHourlySalaryCostFormatted => ValueHourlySalaryCost.HasValue ? ValueHourlySalaryCost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string ValueSimpleDailyCostFormatted => ValueSimpleDailyCost.HasValue ? ValueSimpleDailyCost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string ValueCompositeDailyCostFormatted => ValueCompositeDailyCost.HasValue ? ValueCompositeDailyCost.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    [BsonIgnore]
    public string FuelValueFormatted => FuelValue.HasValue ? FuelValue.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;

    /// <summary>
    /// AveraKmlValue follows the same currency formatting as the cost fields, with an empty string
    /// when it is null.
    /// </summary>
    [BsonIgnore]
    public string AveraKmlValueFormatted => AveraKmlValue.HasValue ? AveraKmlValue.Value.IntToDouble().ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat) : string.Empty;
}
