/*
 * Collects a driver's report figures for a period: speeds, distances, event counters, point and
 * direction lists, and time intervals. Engine, moving and out-of-period times are stored in
 * seconds but read back mostly as whole percentages of the period, NumberOfDays times 86400
 * seconds, or as formatted durations. NumberOfDays must be set, and be positive, before reading a
 * percentage. DriverTime describes one interval whose length is derived from its start and end.
 */
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device
{
    public class DriverReportStatisticsData
    {
        /// <summary>
        /// Seconds in one day, the unit used to turn NumberOfDays into the percentage denominator.
        /// </summary>
        private const int TotalSecondsInDay = 86400;

        private double averageSpeed;
        private double maxSpeed;
        private double distance;
        private double distanceOutOfAllowedPeriod;
        /// <summary>
        /// These backing fields hold seconds; for the three time properties the setter writes
        /// seconds while the getter returns a percentage, so a value read back is not the value
        /// set.
        /// </summary>
        private int totalOnOnOutOfAllowedPeriod;
        private int totalOnOnMoving;
        private int totalOn;

        public double AverageSpeed
        {
            // Speeds read back rounded to whole numbers, distances to 2 decimals; the unrounded
            // value is kept in the field.
            get => Math.Round(averageSpeed);
            set => averageSpeed = value;
        }

        public double MaxSpeed
        {
            get => Math.Round(maxSpeed);
            set => maxSpeed = value;
        }

        public double Distance
        {
            get => Math.Round(distance, 2);
            set => distance = value;
        }

        public double DistanceOutOfAllowedPeriod
        {
            get => Math.Round(distanceOutOfAllowedPeriod, 2);
            set => distanceOutOfAllowedPeriod = value;
        }

        public int TotalOnOutOfAllowedPeriod
        {
            get
            {
                if (totalOnOnOutOfAllowedPeriod <= 0) return 0;
                // NumberOfDays is a double, so the division is floating point; 43200 seconds over
                // 1 day gives 43200*100/86400 = 50.
                var result = totalOnOnOutOfAllowedPeriod * 100 / (NumberOfDays * TotalSecondsInDay);

                // Any positive time below 1 percent is shown as 1, for example 500 seconds in a
                // day (about 0.58) becomes 1; larger values are truncated.
                if (result > 0 && result < 1) return 1;

                if (result >= 1) return (int)result;

                return 0;
            }
            set => totalOnOnOutOfAllowedPeriod = value;
        }

        public string TotalOnTimeOutOfAllowedPeriod
        {
            get
            {
                // Formats the raw seconds, not the percentage the property above returns.
                var timeSpan = TimeSpan.FromSeconds(totalOnOnOutOfAllowedPeriod);
                return timeSpan.GetFormattedTimeSpan(true);
            }
        }

        public int TotalOnMoving
        {
            get
            {
                if (totalOnOnMoving <= 0) return 0;

                // Same percentage rule as the out-of-period time, applied to moving seconds.
                var result = totalOnOnMoving * 100 / (NumberOfDays * TotalSecondsInDay);

                if (result > 0 && result < 1) return 1;

                if (result >= 1) return (int)result;

                return 0;
            }
            set => totalOnOnMoving = value;
        }

        public int TotalTimeTraveledOverMaximumSpeed { get; set; }

        /// <summary>
        /// Engine-on seconds, set separately, minus moving seconds; there is no clamping, so the
        /// result is negative when moving seconds exceed engine-on seconds.
        /// </summary>
        public int TotalIdlingTimeInSeconds => TotalEngineOnInSeconds - totalOnOnMoving;

        public string TotalIdlingTime
        {
            get
            {
                var timeSpan = TimeSpan.FromSeconds(TotalIdlingTimeInSeconds);
                return timeSpan.GetFormattedTimeSpan(true);
            }
        }

        public string TotalOnTimeMoving
        {
            get
            {
                var timeSpan = TimeSpan.FromSeconds(totalOnOnMoving);
                return timeSpan.GetFormattedTimeSpan(true);
            }
        }

        public int TotalOnPercentage
        {
            get
            {
                if (totalOn <= 0) return 0;

                // Same percentage rule, applied to total time on.
                var result = totalOn * 100 / (NumberOfDays * TotalSecondsInDay);

                if (result > 0 && result < 1) return 1;

                if (result >= 1) return (int)result;

                return 0;
            }
            set => totalOn = value;
        }

        public string TotalEngineOn
        {
            get
            {
                var timeSpan = TimeSpan.FromSeconds(TotalEngineOnInSeconds);
                return timeSpan.GetFormattedTimeSpan(true);
            }
        }

        public int TotalEngineOnInSeconds { get; set; }

        public string TotalOnTime
        {
            get
            {
                var timeSpan = TimeSpan.FromSeconds(totalOn);
                return timeSpan.GetFormattedTimeSpan(true);
            }
        }

        /// <summary>
        /// These expose the raw seconds behind the percentage properties.
        /// </summary>
        public int TotalTimeOnInSeconds => totalOn;

        public int TotalTimeOnMovingInSeconds => totalOnOnMoving;

        public int TotalTimeOnOutOfAllowedTimeInSeconds => totalOnOnOutOfAllowedPeriod;

        /// <summary>
        /// Complement of TotalOnPercentage; since any positive on-time counts as at least 1, off is
        /// then at most 99.
        /// </summary>
        public int TotalOffPercentage => 100 - TotalOnPercentage;

        public int NumberOfStops { get; set; }

        public double NumberOfDays { get; set; }

        public double DistanceTraveledOverMaximumSpeed { get; set; }

        public int NumberOfUninterruptedDrivingExceeded { get; set; }

        public int NumberOfSpeedExceed { get; set; }

        public int NumberOfSpeedExceed0Percent { get; set; }

        public int NumberOfSpeedExceed10Percent { get; set; }

        public int NumberOfSpeedExceed20Percent { get; set; }

        public int NumberOfSpeedExceed50Percent { get; set; }

        public int NumberOfSpeedRoadExceed10Percent { get; set; }

        public int NumberOfSpeedRoadExceed20Percent { get; set; }

        public int NumberOfSpeedRoadExceed50Percent { get; set; }

        public int NumberOfSpeedRoadExceed { get; set; }

        public int NumberOfIdlingTimeExceed { get; set; }

        public int NumberOfRpmMovingExceed { get; set; }

        public int NumberOfRpmStoppedExceed { get; set; }

        public int NumberOfSpeedRpmExceed { get; set; }

        public int NumberOfAccelerationExceed { get; set; }

        public int NumberOfDecelerationExceed { get; set; }

        public int NumberOfCurveExceed { get; set; }

        public int NumberOfAccelerationExceedDangerous { get; set; }

        public int NumberOfDecelerationExceedDangerous { get; set; }

        public int NumberOfCurveExceedDangerous { get; set; }

        public int NumberOfMovingOutsideAllowedPeriod { get; set; }

        public List<DevicePointMetric> Points { get; set; }

        public List<DeviceDirection> Directions { get; set; }

        public List<DriverTime> DriverMeals { get; set; }

        public List<DriverTime> DriverDirections { get; set; }

        public List<DriverTime> DriverDelivery { get; set; }
    }

    public class DriverTime
    {
        /// <summary>
        /// DeviceId is omitted from the stored document when it is null.
        /// </summary>
        [BsonIgnoreIfNull]
        public string DeviceId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// End minus Start; an End before Start gives a negative span.
        /// </summary>
        public TimeSpan Total => End.Subtract(Start);
    }
}
