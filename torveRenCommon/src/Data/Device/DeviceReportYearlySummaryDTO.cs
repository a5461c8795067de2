/*
 * Groups monthly trip summaries under a name for a yearly report; each month entry pairs raw
 * numbers with their text forms and a month name from DateTimeUtil.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportYearlySummaryDTO
    {
        public string Name { get; set; }
        public List<DeviceReportTripYearlySummaryDTO> Trips { get; set; }
    }

    public class DeviceReportTripYearlySummaryDTO
    {
        /// <summary>
        /// Formats with no decimals and invariant thousands commas, then swaps the commas for dots,
        /// so 1234567.6 becomes "1.234.568".
        /// </summary>
        public string OdometerFormatted => Odometer.ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
        public double Odometer { get; set; }
        public double PercentageYearly { get; set; }
        public string AccumulatedOdometerFormatted => AccumulatedOdometer.ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
        public double AccumulatedOdometer { get; set; }
        public string CO2EmissionAccumulatedFormatted => CO2EmissionAccumulated.ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
        public double CO2EmissionAccumulated { get; set; }
        public int Month { get; set; }
        public string MonthName => DateTimeUtil.GetMonthName(Month);
    }
}
