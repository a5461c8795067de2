/*
 * Carries a device's agricultural totals over an interval, each with a display string and a
 * Portuguese unit label.
 */
namespace _torveRen.Common.Data.Api
{
    public class DeviceAgroMetricsApi
    {
        public string Id { get; set; }
        public Utilities.Interval Interval { get; set; }
        public double? OdometerTotal { get; set; }
        /// <summary>
        /// Dividing by 1000 for a Km label means the raw value is in meters, so 12345 shows as 12.3
        /// in the current culture's format; a null total prints as empty.
        /// </summary>
        public string OdometerTotalFormatted => $"{(OdometerTotal / 1000):0.#}";
        public string OdometerFormattedUnit => $"Km";
        public double? FuelConsumptionTotal { get; set; }
        public string FuelConsumptionFormatted => $"{FuelConsumptionTotal:0.#}";

        public string FuelConsumptionFormattedUnit => $"Litros";

        public double HourmeterEngineTotal { get; set; }
        /// <summary>
        /// Dividing by 60 for an hours label means the raw value is in minutes, so 90 shows as 1.5.
        /// </summary>
        public string HourmeterEngineTotalFormatted => $"{(HourmeterEngineTotal / 60):0.#}";

        public string HourmeterEngineTotalFormattedUnit => $"Horas";

        public double HourmeterWorkedTotal { get; set; }
        public string HourmeterWorkedTotalFormatted => $"{(HourmeterWorkedTotal / 60):0.#}";

        public string HourmeterWorkedTotalFormattedUnit => $"Horas";

        public double WeightTotal { get; set; }
        /// <summary>
        /// Divided by 1000 for a tonnes label, so 2500 shows as 2.5.
        /// </summary>
        public string WeightTotalFormatted => $"{(WeightTotal / 1000):0.#}";

        public string WeightTotalFormattedUnit => $"Toneladas";

        public double? SprayTotal { get; set; }
        /// <summary>
        /// Totals of 1000 or more are shown in thousands with a literal k, so 2500 shows as 2.5k; a
        /// null total fails the comparison and prints as empty.
        /// </summary>
        public string SprayTotalFormatted => SprayTotal >= 1000 ? $"{(SprayTotal / 1000):0.#k}" : $"{SprayTotal:0.#}";
        public string SprayTotalUnit => $"Litros";
        public double? AreaTotal { get; set; }
        public string AreaTotalFormatted => AreaTotal >= 1000 ? $"{(AreaTotal / 1000):0.#k}" : $"{AreaTotal:0.#}";

        public string AreaTotalUnit => $"Hectares";
    }
}
