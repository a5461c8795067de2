/*
 * Describes expense statistics for one category, with the same figures broken down per device in
 * Devices. Raw cost numbers are kept out of JSON by JsonIgnore. JSON instead carries their text
 * forms, formatted as Brazilian currency, along with shares, kilometre totals and the device
 * count.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using Newtonsoft.Json;
using System.Globalization;

namespace _torveRen.Common.Data.General
{
    public class ExpenseStatistic
    {
        [JsonIgnore]
        public EnumExpenseType Type { get; set; }
        public string TypeName { 
            get { 
                // Maps the expense type to a Portuguese label. Any value other than VARIABLE or
                // FIXED throws whenever TypeName is read, including during serialization.
                return Type switch
                {
                    EnumExpenseType.VARIABLE => "Variável",
                    EnumExpenseType.FIXED => "Fixo",
                    _ => throw new Exception($"{nameof(EnumExpenseType)}.{Type} not found!")
                };
            } 
        }
        public ObjectId CategoryId { get; set; }
        public string Category { get; set; }
        public double Share { get; set; }
        [JsonIgnore]
        public double TotalCost { get; set; }
        /// <summary>
        /// Always formats with pt-BR currency regardless of the thread culture, e.g. 1234.5 becomes
        /// "R$ 1.234,50".
        /// </summary>
        public string TotalCostFormatted { get => TotalCost.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat); }
        [JsonIgnore]
        public double AverageCost { get; set; }
        public string AverageCostFormatted { get => AverageCost.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat); }
        [JsonIgnore]
        public double AverageCostByKm { get; set; }
        /// <summary>
        /// Uses the same two-decimal currency format, so a per-km cost of 0.456 becomes "R$ 0,46".
        /// </summary>
        public string AverageCostByKmFormatted { get => AverageCostByKm.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat); }
        public double TotalKm { get; set; }
        public int TotalDevices {  get; set; }
        public List<ExpenseStatisticDevice> Devices { get; set; }
    }

    /// <summary>
    /// Per-device slice of an ExpenseStatistic; the device id is a string here, while CategoryId
    /// above is an ObjectId.
    /// </summary>
    public class ExpenseStatisticDevice
    {
        public string DeviceId { get; set; }
        public double Share { get; set; }
        [JsonIgnore]
        public double TotalCost { get; set; }
        /// <summary>
        /// Device-level cost text uses the same pt-BR currency format as the category totals.
        /// </summary>
        public string TotalCostFormatted { get => TotalCost.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat); }
        [JsonIgnore]
        public double AverageCostByKm { get; set; }
        public string AverageCostByKmFormatted { get => AverageCostByKm.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat); }
        public double TotalKm { get; set; }
    }
}
