/*
 * Holds per-device and per-group monthly summaries for a comparative report, and builds text
 * versions of the numbers when they are read. Each YearlySummary totals its months' odometer
 * values, so its yearly figure always follows the Summary list. The formatted properties print
 * with the invariant culture and then turn commas into dots, which gives dot-grouped thousands
 * such as 12.345.
 */
namespace _torveRen.Common.Data.Device;

using _torveRen.Common.Utilities;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class ComparativeAnalysisPerMonth {
    public List<YearlySummary> DevicesYearlySummary { get; set; }
    public List<MonthSummary> GroupYearlySummary { get; set; }

    public class YearlySummary {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string GroupDeviceName { get; set; }

        public List<MonthSummary> Summary { get; set; }

        /// <summary>
        /// Recomputed on every read. It gives 0 for an empty list and throws if Summary is null.
        /// </summary>
        public double Odometer => Summary.Sum(x => x.Odometer);
        /// <summary>
        /// The value is not floored first, so N0 rounds it: 1234.6 gives "1.235".
        /// </summary>
        public string OdometerFormatted => Odometer.ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");

        public double? CO2Emission { get; set; }
        /// <summary>
        /// A missing emission prints as "0". Otherwise the value is floored before grouping, so
        /// 1999.9 gives "1.999".
        /// </summary>
        public string CO2EmissionFormatted => CO2Emission.HasValue ? Math.Floor(CO2Emission.Value).ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".") : "0";

    }

    public class MonthSummary {
        public int Month { get; set; }
        public string MonthName => DateTimeUtil.GetMonthName(Month);
        public double Odometer { get; set; }


        public double TotalSpeedExceeded { get; set; }
        public string AverageSpeedExceeded { get; set; }
        public double MaximumSpeed { get; set; }


        public string IdlingTimeWithTolerance { get; set; }
        public string IdlingTimeWithToleranceConsumedInLiters { get; set; }

        public string IdlingTime { get; set; }
        public string IdlingTimeConsumedInLiters { get; set; }
        public string IdlingTimeConsumedCost { get; set; }


        public double ForbiddenKilometer { get; set; }
        public string ForbiddenKilometerCost { get; set; }

        public string DistanceTraveledOverMaximumSpeed { get; set; }
        public string TimeTraveledOverMaximumSpeed { get; set; }


        /// <summary>
        /// This value is floored, unlike YearlySummary.OdometerFormatted, so 1234.9 prints "1.234".
        /// </summary>
        public string OdometerFormatted => Math.Floor(Odometer).ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
        public string ForbiddenKilometerFormatted => Math.Floor(ForbiddenKilometer).ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
    }

}
