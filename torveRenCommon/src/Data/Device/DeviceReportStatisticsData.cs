/*
 * Holds aggregated per-device report statistics for a period of NumberOfDays days. Speed and
 * distance getters round the stored value on read. Three time counters are set in seconds but read
 * back as a whole-number percentage of the period. Companion properties expose the same seconds
 * either raw or as text formatted by DateTimeUtil. Idle time and off percentage are computed from
 * other members on every read.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportStatisticsData
    {
        /// <summary>
        /// Seconds in one day (86400); multiplied by NumberOfDays to give the period length that
        /// every percentage getter divides by.
        /// </summary>
        private const int totalSecondsInDay = 60 * 60 * 24;
        private double averageSpeed;
        private double averageSpeedExceeded;
        private double maxSpeed;
        private double distance;
        private double distanceOutOfAllowedPeriod;
        private int totalOnOnOutOfAllowedPeriod;
        private int totalOnOnMoving;
        private int totalOn;

        /// <summary>
        /// Math.Round with no mode rounds half to even, so a stored 2.5 reads back as 2 and 3.5 as
        /// 4; the setter keeps the unrounded value.
        /// </summary>
        public double AverageSpeed { get => Math.Round(averageSpeed); set => averageSpeed = value; }
        public double AverageSpeedExceeded { get => Math.Round(averageSpeedExceeded); set => averageSpeedExceeded = value; }
        public double MaxSpeed { get => Math.Round(maxSpeed); set => maxSpeed = value; }
        /// <summary>
        /// Distances read back rounded to two decimals, so a stored 12.3467 is returned as 12.35
        /// while the field keeps full precision.
        /// </summary>
        public double Distance { get => Math.Round(distance, 2); set => distance = value; }
        public double DistanceOutOfAllowedPeriod { get => Math.Round(distanceOutOfAllowedPeriod, 2); set => distanceOutOfAllowedPeriod = value; }
        /// <summary>
        /// The setter takes seconds, but the getter returns the share of the period in percent,
        /// computed as seconds × 100 / (NumberOfDays × 86400).
        /// </summary>
        public int TotalOnOutOfAllowedPeriod
        {
            get
            {
                if (totalOnOnOutOfAllowedPeriod > 0)
                {
                    var result = (totalOnOnOutOfAllowedPeriod * 100) / (NumberOfDays * System.Convert.ToDouble(totalSecondsInDay));

                    // Any nonzero share under 1% is reported as 1; for example, 600 seconds over
                    // one day gives 60000 / 86400 ≈ 0.69, which is returned as 1.
                    if (result > 0 && result < 1)
                        return 1;

                    // Larger shares are truncated, not rounded: 43200 seconds over 2 days gives
                    // 4320000 / 172800 = 25, and a share of 26.9 would give 26.
                    if (result >= 1)
                        return (int)result;

                    return 0;
                }

                return 0;
            }

            set
            {
                totalOnOnOutOfAllowedPeriod = value;
            }
        }

        public double DistanceTraveledOverMaximumSpeed { get; set; }
        public double DistanceTraveledOnSlowRunning { get; set; }
        public int TotalTimeTraveledOverMaximumSpeed { get; set; }
        /// <summary>
        /// Formats the raw stored seconds, not the percentage that TotalOnOutOfAllowedPeriod
        /// returns.
        /// </summary>
        public string TotalOnTimeOutOfAllowedPeriod => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(totalOnOnOutOfAllowedPeriod));

        /// <summary>
        /// Follows the same seconds-in, percentage-out pattern as TotalOnOutOfAllowedPeriod,
        /// including the minimum of 1 for any nonzero share.
        /// </summary>
        public int TotalOnMoving
        {
            get
            {
                if (totalOnOnMoving > 0)
                {
                    var result = (totalOnOnMoving * 100) / (NumberOfDays * System.Convert.ToDouble(totalSecondsInDay));

                    if (result > 0 && result < 1)
                        return 1;

                    if (result >= 1)
                        return (int)result;

                    return 0;
                }

                return 0;
            }

            set
            {
                totalOnOnMoving = value;
            }
        }

        public string TotalOnTimeMoving => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(totalOnOnMoving));

        /// <summary>
        /// Also seconds in and percentage out; TotalOffPercentage is derived as 100 minus this
        /// value.
        /// </summary>
        public int TotalOnPercentage
        {
            get
            {
                if (totalOn > 0)
                {
                    var result = (totalOn * 100) / (NumberOfDays * System.Convert.ToDouble(totalSecondsInDay));

                    if (result > 0 && result < 1)
                        return 1;

                    if (result >= 1)
                        return (int)result;

                    return 0;
                }

                return 0;
            }

            set
            {
                totalOn = value;
            }
        }

        public string TotalEngineOn => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalEngineOnInSeconds));
        public int TotalEngineOnInSeconds { get; set; }
        public string TotalIdlingTimeWithToleranceOnTime => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalIdlingTimeWithToleranceInSeconds));
        public int TotalIdlingTimeWithToleranceInSeconds { get; set; }
        public int TotalIdlingOnlyOverTolerance { get; set; }
        public string TotalIdlingOnlyOverToleranceOnTime => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalIdlingOnlyOverTolerance));
        public string TotalOnTime => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(totalOn));
        /// <summary>
        /// These three return the raw seconds stored by the percentage setters, because those
        /// properties' getters return percentages instead.
        /// </summary>
        public int TotalTimeOnInSeconds => totalOn;
        public int TotalTimeOnMovingInSeconds => totalOnOnMoving;
        public int TotalTimeOnOutOfAllowedTimeInSeconds => totalOnOnOutOfAllowedPeriod;
        /// <summary>
        /// Because TotalOnPercentage is at least 1 whenever any on time was set, this value is at
        /// most 99 in that case.
        /// </summary>
        public int TotalOffPercentage => 100 - TotalOnPercentage;
        /// <summary>
        /// Engine-on seconds minus moving seconds; for example, 7200 engine-on and 5400 moving give
        /// 1800, which TotalIdlingTime formats as text.
        /// </summary>
        public int TotalIdlingTimeInSeconds => TotalEngineOnInSeconds - totalOnOnMoving;
        public string TotalIdlingTime => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalIdlingTimeInSeconds));
        public int NumberOfStops { get; set; }
        /// <summary>
        /// Divisor in every percentage getter; a fractional value such as 0.5 gives a 43200-second
        /// period.
        /// </summary>
        public double NumberOfDays { get; set; }
        public int NumberOfSpeedExceed { get; set; }
        public int NumberOfRpmMovingExceed { get; set; }
        public int NumberOfRpmStoppedExceed { get; set; }
        public int NumberOfSpeedRpmExceed { get; set; }
        public int NumberIdlingTimeAlerts { get; set; }
        public double TotalFuelConsumption { get; set; }
        public double StartOdometer { get; set; }
        public double EndOdometer { get; set; }
        public int TotalTimeOnSlowRunningInSeconds { get; set; }

        public List<DevicePointMetric> Points { get; set; }
        public List<DeviceDirection> Directions { get; set; }
        public List<DeviceMacro> Macros { get; set; }
        public Dictionary<string, HashSet<string>> Drivers { get; set; }
        public List<DeviceStop> Stops { get; set; }

        /// <summary>
        /// BsonIgnore keeps this summary, and DeviceIdlenessSummary below, out of stored MongoDB
        /// documents.
        /// </summary>
        [BsonIgnore]
        public DeviceMetricRoadsSummary DeviceMetricRoadsSummary { get; set; }

        [BsonIgnore]
        public DeviceIdlenessSummary DeviceIdlenessSummary { get;set; }

        public DateTime Date { get; set; }
    }
}
