/*
 * Shapes monthly comparison data for a report: per-device yearly summaries, each with its own list
 * of month summaries, plus a group-level list of month summaries. Totals and display strings are
 * computed on every read from the stored values, so they follow the current list contents. Numbers
 * are formatted with invariant-culture thousand separators, and the commas are then swapped for
 * dots, so 12345 becomes "12.345".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using _torveRen.Common.Utilities;


namespace _torveRen.Common.Data.Device
{
    public class ComparativeAnalysisPerMonth
    {
        public List<YearlySummary> DevicesYearlySummary { get; set; }
        public List<MonthSummary> GroupYearlySummary { get; set; }


        public class YearlySummary
        {
            public string DeviceId { get; set; }
            public string DeviceName { get; set; }
            public string GroupDeviceName { get; set; }
            public List<MonthSummary> Summary { get; set; }
            /// <summary>
            /// Sums the month odometers on each read. It is 0 for an empty list and throws if
            /// Summary is null.
            /// </summary>
            public double Odometer { get { return Summary.Sum(x => x.Odometer); } }
            /// <summary>
            /// Unlike the month-level strings, this does not floor first, so "N0" rounds: 1234.6
            /// becomes "1.235".
            /// </summary>
            public string OdometerFormatted { get { return Odometer.ToString("N0", CultureInfo.InvariantCulture).Replace(",", "."); } }
            public double? CO2Emission { get; set; }
            public string CO2EmissionFormatted
            {
                get
                {
                    // A missing emission value shows as "0" rather than as an empty string.
                    if (CO2Emission != null)
                    {
                        // Floors before formatting, so 99.9 shows as "99" rather than the rounded
                        // "100".
                        return Math.Floor((double)CO2Emission).ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
                    }
                    return "0";
                }
            }
        }

        public class MonthSummary
        {
            public int Month { get; set; }
            public string MonthName { get { return DateTimeUtil.GetMonthName(Month); } }
            public double Odometer { get; set; }
            /// <summary>
            /// Flooring stops partial kilometres from rounding up: 10.7 gives "10".
            /// </summary>
            public string OdometerFormatted { get { return Math.Floor(Odometer).ToString("N0", CultureInfo.InvariantCulture).Replace(",", "."); } }
            public double TotalSpeedExceeded { get; set; }
            public string AverageSpeedExceeded { get; set; }
            public double MaximumSpeed { get; set; }
            public string IdlingTimeWithTolerance { get; set; }
            public string IdlingTimeWithToleranceConsumedInLiters { get; set; }
            public string IdlingTime { get; set; }
            public string IdlingTimeConsumedInLiters { get; set; }
            public string IdlingTimeConsumedCost { get; set; }
            public double ForbiddenKilometer { get; set; }
            /// <summary>
            /// Floored like the odometer: 2.9 forbidden kilometres show as "2".
            /// </summary>
            public string ForbiddenKilometerFormatted { get { return Math.Floor(ForbiddenKilometer).ToString("N0", CultureInfo.InvariantCulture).Replace(",", "."); } }
            public string ForbiddenKilometerCost { get; set; }
            public string DistanceTraveledOverMaximumSpeed { get; set; }
            public string TimeTraveledOverMaximumSpeed { get; set; }
        }
    }
}
