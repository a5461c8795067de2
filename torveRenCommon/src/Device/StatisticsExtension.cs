/*
 * Turns per-day device statistics records into device metrics. For one device,
 * DeviceMetricGroupByWeek builds an overall total plus seven weekday totals, ordered Monday
 * through Sunday, by calling SumarizeToDeviceMetric on the whole list and then on each weekday's
 * subset. SummarizeMetricGroupByWeek then pools the weekday breakdowns of many devices and merges
 * each day's group through SummarizeDeviceMetric into one cross-device total per weekday.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Device
{
    public static class StatisticsExtension
    {
        public static DeviceMetricGroupedByWeek DeviceMetricGroupByWeek(this List<DeviceReportStatisticsData> list, Domain.Device device)
        {
            var result = new DeviceMetricGroupedByWeek() { MetricsGroupedByWeek = new List<DeviceMetric>() };
            // OrderBy on a bool puts false before true, and the sort is stable, so Monday through
            // Saturday keep their enum order and Sunday moves last.
            var weekList = Enum.GetValues(typeof(DayOfWeek)).OfType<DayOfWeek>().OrderBy(day => day == DayOfWeek.Sunday).ToList();

            result.ID_Device = device.ID;
            result.DeviceName = device.NameFormatted;
            result.Metrics = SumarizeToDeviceMetric(list, device);


            foreach (DayOfWeek dayOfWeek in weekList)
            {
                // A weekday with no records still gets a metric with zero sums and MaxSpeed 0, so
                // MetricsGroupedByWeek always holds seven entries.
                var metric = SumarizeToDeviceMetric(list.Where(x => x.Date.DayOfWeek == dayOfWeek).ToList(), device);
                metric.DayOfWeek = dayOfWeek;
                result.MetricsGroupedByWeek.Add(metric);
            }

            return result;
        }

        /// <summary>
        /// Records missing the idleness summary or its nested period objects count as zero through
        /// the null-conditional chains. Summed durations are cast to int, which drops any fraction
        /// of a second. MaxSpeed is guarded because Max throws on an empty list.
        /// </summary>
        public static DeviceMetric SumarizeToDeviceMetric(List<DeviceReportStatisticsData> list, Domain.Device device)
        {
            return new DeviceMetric()
            {
                ID_Device = device.ID,
                DeviceName = device.NameFormatted,
                GroupName = device.NameFormatted,
                TotalTimeInSeconds = list.Sum(x => x.TotalTimeOnInSeconds),
                TotalTimeEngineOnInSeconds = (int)list.Sum(x => x.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.TotalEngineOnDuration.TotalSeconds ?? 0),
                TotalTimOnMovingInSeconds = (int)list.Sum(x => x.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.TotalMovingDuration.TotalSeconds ?? 0),
                TotalIdlingTimeOnlyOverToleranceInSeconds = list.Sum(x => x.TotalIdlingOnlyOverTolerance),
                Distance = list.Sum(x => x.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.TotalDistance ?? 0),
                DistanceOutOfAllowedPeriod = list.Sum(x => x.DeviceIdlenessSummary?.OutsideWorkingPeriod?.TotalDistance ?? 0),
                MaxSpeed = list.Any() ? list.Max(x => x.MaxSpeed) : 0,
                NumberOfSpeedExceed = list.Sum(x => x.NumberOfSpeedExceed),
                NumberIdlingTimeAlerts = list.Sum(x => x.NumberIdlingTimeAlerts)
            };
        }

        public static List<DeviceMetric> SummarizeMetricGroupByWeek(this List<DeviceMetricGroupedByWeek> list)
        {
            List<DeviceMetric> result = new List<DeviceMetric>();

            // An empty input returns an empty list rather than seven zeroed weekday entries.
            if (list.Count <= 0)
                return result;

            var weekList = Enum.GetValues(typeof(DayOfWeek)).OfType<DayOfWeek>().OrderBy(day => day == DayOfWeek.Sunday).ToList();

            var _metricList = list.SelectMany(x => x.MetricsGroupedByWeek);

            foreach (var dayOfWeek in weekList)
            {
                // Each day's group holds that weekday's entry from every device, so for three
                // devices Monday merges three metrics.
                var metric = SummarizeDeviceMetric(_metricList.Where(x => x.DayOfWeek == dayOfWeek).ToList());
                metric.DayOfWeek = dayOfWeek;
                result.Add(metric);
            }


            return result;
        }



        public static DeviceMetric SummarizeDeviceMetric(this List<DeviceMetric> list)
        {
            // This early return is needed because Max below would throw on an empty list.
            if (list.Count <= 0)
                return new DeviceMetric();


            // The merged metric leaves device ID and names unset. Distances and MaxSpeed are
            // rounded to two decimals, so sums of 1.234 and 2.345 give 3.58.
            return new DeviceMetric()
            {
                Distance = Math.Round(list.Sum(x => x.Distance), 2),
                DistanceOutOfAllowedPeriod = Math.Round(list.Sum(x => x.DistanceOutOfAllowedPeriod), 2),
                TotalTimeInSeconds = list.Sum(x => x.TotalTimeInSeconds),
                TotalTimeEngineOnInSeconds = list.Sum(x => x.TotalTimeEngineOnInSeconds),
                TotalIdlingTimeOnlyOverToleranceInSeconds = list.Sum(x => x.TotalIdlingTimeOnlyOverToleranceInSeconds),
                TotalTimOnMovingInSeconds = list.Sum(x => x.TotalTimOnMovingInSeconds),
                MaxSpeed = Math.Round(list.Max(x => x.MaxSpeed), 2),
                NumberOfSpeedExceed = list.Sum(x => x.NumberOfSpeedExceed),
                NumberIdlingTimeAlerts = list.Sum(x => x.NumberIdlingTimeAlerts),
            };
        }




    }
}
