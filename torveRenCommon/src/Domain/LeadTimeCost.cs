/*
 * Holds three cost totals for a trip. Each is formatted as pt-BR currency, so 1234.5 renders with
 * the real symbol as "R$ 1.234,50". GetCultureInfo returns a cached read-only culture, so each
 * format call does no new setup.
 */
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class LeadTimeCost
{
    [BsonIgnoreIfNull]
    public double TotalCost { get; set; }

    [BsonIgnoreIfNull]
    public double DeviceAverageCostByKm { get; set; }

    [BsonIgnoreIfNull]
    public double TotalCostAtRoute { get; set; }

    [BsonIgnore]
    public string TotalCostAtRouteFormatted => TotalCostAtRoute.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

    [BsonIgnore]
    public string DeviceAverageCostByKmFormatted => DeviceAverageCostByKm.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

    [BsonIgnore]
    public string TotalCostFormatted => TotalCost.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
}
