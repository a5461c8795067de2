namespace _torveRen.Common.Data.Device;

/// <summary>
/// Kilometres per month of a year, per device and for the whole group.
/// </summary>
public class DeviceGpsDataYearlySummary
{
    public List<YearlySummary> DevicesYearlySummary { get; set; }
    public List<MonthSummary> GroupYearlySummary { get; set; }

    public class YearlySummary
    {
        public string DeviceId { get; set; }
        public List<MonthSummary> Summary { get; set; }
        public double Odometer => Summary?.Sum(x => x.Odometer) ?? 0;
    }

    public class MonthSummary
    {
        public int Month { get; set; }
        public double Odometer { get; set; }
        /// <summary>Whole kilometres with "." between thousands, e.g. 12345.6 gives "12.345".</summary>
        public string OdometerFormatted => Math.Floor(Odometer).ToString("N0", System.Globalization.CultureInfo.InvariantCulture).Replace(",", ".");
        public double AccumulatedOdometer { get; set; }
        public double PercentageYearly { get; set; }
    }
}
