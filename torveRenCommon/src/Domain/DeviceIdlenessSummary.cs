/*
 * Models a device's daily idleness summary as stored in MongoDB. Trip metrics are split between a
 * working period and an outside-working period, each held as a DeviceMetricIdleness containing
 * DeviceIdlenessTripMetric entries. DeviceMetricIdleness derives every total, percentage, hour
 * count, odometer reading and display string from its trip list on each read, and nothing is
 * cached. DeviceIdlenessSummary.DeviceMetricIdlenessAllPeriods merges both periods into a single
 * 24-hour view, and Events reads from that view. Names, commands and tolerances are BsonIgnore, so
 * they are not loaded from the document and must be set in memory before the getters that use
 * them.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceIdlenessSummary
    {
        [BsonRequired] public ObjectId DeviceId { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime? Date { get; set; }

        [BsonRequired] public Period PeriodOfMovement { get; set; }

        [BsonIgnoreIfNull]
        [Description("Informações durante o período de trabalho")]
        public DeviceMetricIdleness WorkingPeriod { get; set; }

        [BsonIgnoreIfNull]
        [Description("Informações fora o período de trabalho")]
        public DeviceMetricIdleness OutsideWorkingPeriod { get; set; }

        [BsonIgnore] public string DeviceName { get; set; }

        [BsonIgnore] public List<DeviceCommand> Commands { get; set; }

        [BsonIgnore]
        public DeviceMetricIdleness DeviceMetricIdlenessAllPeriods
        {
            get
            {
                // The merged view always uses a 24-hour TotalDuration whatever the Date or period
                // lengths are, so 5 h of engine-on time gives a TotalAvailableDuration of 19 h.
                var deviceIdlenessToReturn = new DeviceMetricIdleness
                {
                    TotalDuration = TimeSpan.FromHours(24),
                    DeviceIdlenessMetrics = new List<DeviceIdlenessTripMetric>()
                };


                // Either period may be null or empty. AddRange copies the entries into a new list,
                // so the periods' own lists are left untouched, but the metric objects themselves
                // are shared.
                if (WorkingPeriod?.DeviceIdlenessMetrics?.Count > 0)
                {
                    deviceIdlenessToReturn.DeviceIdlenessMetrics.AddRange(WorkingPeriod.DeviceIdlenessMetrics);
                }

                if (OutsideWorkingPeriod?.DeviceIdlenessMetrics?.Count > 0)
                {
                    deviceIdlenessToReturn.DeviceIdlenessMetrics.AddRange(OutsideWorkingPeriod
                        .DeviceIdlenessMetrics);
                }

                // Sorting by StartTime puts the trips in time order, which StartOdometer's Find
                // and LastOrDefault lookups and EndOdometer's FindLast rely on. OrderBy is stable,
                // so trips with equal start times keep working-period-first order.
                deviceIdlenessToReturn.DeviceIdlenessMetrics = deviceIdlenessToReturn.DeviceIdlenessMetrics
                    .OrderBy(x => x.StartTime)
                    .ToList();

                // Commands are passed through so that the StartOdometer command correction also
                // applies to the merged view.
                deviceIdlenessToReturn.Commands = Commands;

                return deviceIdlenessToReturn;
            }
        }

        /// <summary>
        /// Each of the two property reads builds a fresh merged object. The idling and
        /// uninterrupted-driving events are returned newest first by CreationTime.
        /// </summary>
        [BsonIgnore]
        public List<DeviceEventLog> Events =>
            DeviceMetricIdlenessAllPeriods.IdlingEvents
                .Concat(DeviceMetricIdlenessAllPeriods.UninterruptedDrivingEvents)
                .OrderByDescending(x => x.CreationTime)
                .ToList();
    }

    /// <summary>
    /// Holds one period's trip metrics and derives its figures from them. A null
    /// DeviceIdlenessMetrics yields zero durations and empty event lists rather than null.
    /// </summary>
    public class DeviceMetricIdleness
    {
        [BsonIgnoreIfNull]
        [Description("Metrics")]
        public List<DeviceIdlenessTripMetric> DeviceIdlenessMetrics { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tempo de duração")]
        public TimeSpan TotalDuration { get; set; }

        [BsonIgnore]
        [Description("Comandos enviados no período")]
        public List<DeviceCommand> Commands { get; set; }

        [BsonIgnore]
        [Description("Tempo motor ligado formatado")]
        public string TotalDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalDuration, false, true, true, false, false);

        /// <summary>
        /// Only trips whose event list is non-null contribute, and a null trip list falls back to a
        /// new empty list.
        /// </summary>
        [BsonIgnore]
        [Description("Eventos de ociosidade")]
        public List<DeviceEventLog> IdlingEvents =>
            DeviceIdlenessMetrics?.Where(x => x.IdlingEvents != null).SelectMany(x => x.IdlingEvents).ToList() ??
            new List<DeviceEventLog>();

        [BsonIgnoreIfNull]
        [Description("Eventos de tempo em direção ininterrupta atingido")]
        public List<DeviceEventLog> UninterruptedDrivingEvents =>
            DeviceIdlenessMetrics?.Where(x => x.UninterruptedDrivingEvents != null)
                .SelectMany(x => x.UninterruptedDrivingEvents).ToList() ??
            new List<DeviceEventLog>();

        /// <summary>
        /// Sums are taken in seconds as double and converted back, so a null trip list gives
        /// TimeSpan.Zero.
        /// </summary>
        [BsonIgnore]
        [Description("Tempo de duração")]
        public TimeSpan TotalEngineOnDuration =>
            TimeSpan.FromSeconds(DeviceIdlenessMetrics?.Sum(x => x.TotalEngineOnDuration.TotalSeconds) ?? 0);

        [BsonIgnore]
        [Description("Tempo de duração ocioso")]
        public TimeSpan TotalIdlingDuration =>
            TimeSpan.FromSeconds(DeviceIdlenessMetrics?.Sum(x => x.TotalIdlingDuration.TotalSeconds) ?? 0);

        /// <summary>
        /// Engine-on time minus idling time: 5 h on with 1.5 h idle gives 3.5 h moving. The result
        /// is negative if the idling total exceeds the engine-on total.
        /// </summary>
        [BsonIgnore]
        [Description("Tempo em movimento")]
        public TimeSpan TotalMovingDuration =>
            TimeSpan.FromSeconds(TotalEngineOnDuration.TotalSeconds - TotalIdlingDuration.TotalSeconds);

        /// <summary>
        /// Period length minus engine-on time: 24 h − 5 h = 19 h.
        /// </summary>
        [BsonIgnore]
        [Description("Tempo disponível do veículo")]
        public TimeSpan TotalAvailableDuration =>
            TimeSpan.FromSeconds(TotalDuration.TotalSeconds - TotalEngineOnDuration.TotalSeconds);

        [BsonIgnore]
        [Description("Tempo de duração ocioso acima da tolerância")]
        public TimeSpan TotalIdlingOverToleranceDuration =>
            TimeSpan.FromSeconds(DeviceIdlenessMetrics?.Sum(x => x.TotalIdlingOverToleranceDuration.TotalSeconds) ??
                                 0);

        /// <summary>
        /// Engine-on time is measured against TotalDuration, so idling counts as driving here.
        /// </summary>
        [BsonIgnore]
        [Description("Porcentagem do tempo em direção")]
        public double PercentageInDirection => Utils.GetPercentageFromTimeSpan(TotalEngineOnDuration, TotalDuration);

        /// <summary>
        /// Both idling percentages are measured against engine-on time, not against TotalDuration.
        /// </summary>
        [BsonIgnore]
        [Description("Porcentagem do tempo de motor ocioso")]
        public double PercentageInIdling => Utils.GetPercentageFromTimeSpan(TotalIdlingDuration, TotalEngineOnDuration);

        [BsonIgnore]
        [Description("Porcentagem do tempo de motor ocioso acima da tolerância")]
        public double PercentageInIdlingOverTolerance =>
            Utils.GetPercentageFromTimeSpan(TotalIdlingOverToleranceDuration, TotalEngineOnDuration);

        /// <summary>
        /// Taken as the complement of PercentageInDirection rather than computed from
        /// TotalAvailableDuration.
        /// </summary>
        [BsonIgnore]
        [Description("Porcentagem do tempo em direção")]
        public double PercentageAvaliable => 100 - PercentageInDirection;

        [BsonIgnore]
        [Description("Tempo motor ligado formatado")]
        public string TotalEngineOnDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalEngineOnDuration, false, true, true, false, false);

        [BsonIgnore]
        [Description("Tempo disponível formatado")]
        public string TotalAvailableDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalAvailableDuration, false, true, true, false, false);

        [BsonIgnore]
        [Description("Tempo ocioso formatado")]
        public string TotalIdlingDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalIdlingDuration, false, true, true, false, false);

        [BsonIgnore]
        [Description("Tempo ocioso acima da tolerância formatado")]
        public string TotalIdlingOverToleranceDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalIdlingOverToleranceDuration, false, true, true, false, false);

        /// <summary>
        /// Non-positive totals become 0, and positive ones are decimal hours rounded to two places,
        /// so 5 h 30 m gives 5.5.
        /// </summary>
        [BsonIgnore]
        [Description("Tempo motor ligado formatado")]
        public double TotalEngineOnInHours =>
            TotalEngineOnDuration.TotalHours <= 0 ? 0 : Math.Round(TotalEngineOnDuration.TotalHours, 2);

        [BsonIgnore]
        [Description("Tempo ocioso formatado")]
        public double TotalIdlingDurationInHours =>
            TotalIdlingDuration.TotalHours <= 0 ? 0 : Math.Round(TotalIdlingDuration.TotalHours, 2);

        [BsonIgnore]
        [Description("Tempo ocioso acima da tolerância formatado")]
        public double TotalIdlingOverToleranceInHours =>
            TotalIdlingOverToleranceDuration.TotalHours <= 0
                ? 0
                : Math.Round(TotalIdlingOverToleranceDuration.TotalHours, 2);

        /// <summary>
        /// The formatted duration is added in parentheses only when it is non-empty. Otherwise the
        /// string ends with the percentage and a trailing space.
        /// </summary>
        [BsonIgnore]
        [Description("Descrição tempo em direção")]
        public string DescriptionDirectionTime =>
            $"{PercentageInDirection}% {(!string.IsNullOrEmpty(TotalEngineOnDurationFormatted) ? "(" + TotalEngineOnDurationFormatted + ")" : "")}";

        [BsonIgnore]
        [Description("Descrição tempo disponível")]
        public string DescriptionAvailableTime =>
            $"{PercentageAvaliable}% {(!string.IsNullOrEmpty(TotalAvailableDurationFormatted) ? "(" + TotalAvailableDurationFormatted + ")" : "")}";

        /// <summary>
        /// Builds "HH.MM" rather than decimal hours, so 5 h 30 m gives "05.30", which parses as
        /// 5.3. TimeSpan.Hours excludes whole days, so 25 h 10 m gives 1.1. The invariant culture
        /// makes '.' parse as the decimal separator.
        /// </summary>
        [BsonIgnore]
        [Description("Tempo de direção em horas")]
        public double TotalEngineOnDurationInHours => double.Parse(
            $"{TotalEngineOnDuration.Hours:D2}.{TotalEngineOnDuration.Minutes:D2}",
            System.Globalization.CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        [Description("Início de Odometro")]
        public double StartOdometer
        {
            get
            {
                // A zero reading is treated as missing, so this takes the first trip with a
                // non-zero start and rounds it to two places. If there is none, the value is 0.
                var firstValidStartOdometer =
                    Math.Round(
                        DeviceIdlenessMetrics?.Find(x => x.StartOdometer != 0)?.StartOdometer ?? 0, 2);

                // Matches both a null list and an empty one.
                if (Commands?.Count is null or 0) return firstValidStartOdometer;

                // Only the last command in list order is used, and its UpdateTime serves as the
                // split point.
                var commandSent = Commands.LastOrDefault();

                // The comparisons are strict, so a trip ending exactly at UpdateTime does not
                // count. If no trip ends before the command, the lost distance is 0.
                var tripBeforeCommand = DeviceIdlenessMetrics?.LastOrDefault(x => x.EndTime < commandSent.UpdateTime);
                var lastOdometerBeforeCommand = tripBeforeCommand?.EndOdometer ?? firstValidStartOdometer;

                var firstOdometerAfterCommand =
                    DeviceIdlenessMetrics?.FirstOrDefault(x => x.StartTime > commandSent.UpdateTime)?.StartOdometer;

                // Shifts the start so that EndOdometer minus StartOdometer covers the distance
                // driven before the command plus the distance after it on the new odometer scale.
                // For example, a first start of 1000 and a last end before the command of 1040
                // give 40 lost km. A first start after the command of 500 then makes the start
                // 460, and an end of 530 gives a TotalDistance of 70. This result is not rounded
                // again.
                var lostKmBeforeCommand = lastOdometerBeforeCommand - firstValidStartOdometer;
                if (firstOdometerAfterCommand.HasValue)
                    firstValidStartOdometer = (double)firstOdometerAfterCommand - lostKmBeforeCommand;

                return firstValidStartOdometer;
            }
        }

        /// <summary>
        /// Takes the last trip with a non-zero end reading, rounded to two places, or 0 if there is
        /// none.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Final de Odometro")]
        public double EndOdometer =>
            Math.Round(
                DeviceIdlenessMetrics?.FindLast(x => x.EndOdometer != 0)?.EndOdometer ?? 0,
                2);

        /// <summary>
        /// Returns 0 when the start is zero or negative, which includes the case with no reading
        /// and a start adjusted below zero, or when the end is below the start.
        /// </summary>
        [BsonIgnore]
        [Description("Distância total")]
        public double TotalDistance =>
            StartOdometer <= 0 ||
            EndOdometer < StartOdometer
                ? 0
                : Math.Round((EndOdometer - StartOdometer), 2);
    }

    /// <summary>
    /// One trip segment: UTC start and end times, odometer readings, engine and idling durations,
    /// and events. The driver, device and tolerance fields are in-memory only.
    /// </summary>
    public class DeviceIdlenessTripMetric
    {
        [BsonIgnoreIfNull]
        [Description("Id do Motorista")]
        public string DriverId { get; set; }

        [BsonIgnoreIfNull]
        [Description("Local primeira posição")]
        public LocationNew StartLocation { get; set; }

        [BsonIgnoreIfNull]
        [Description("Local última posição")]
        public LocationNew EndLocation { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nome da área da primeira posição")]
        public string StartAreaName { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nome da área da última posição")]
        public string EndAreaName { get; set; }

        /// <summary>
        /// The custom "hh" format shows only the hours component, so a 25-hour trip shows
        /// "01:00:00", and the sign of a negative span is not printed.
        /// </summary>
        [BsonIgnore]
        public string PeriodJourney => EndTime.Subtract(StartTime).ToString("hh\\:mm\\:ss");

        /// <summary>
        /// Not clamped: a zero EndOdometer with a StartOdometer of 100 gives −100.
        /// </summary>
        [BsonIgnore]
        public double Distance
        {
            get
            {
                var startOdometer = StartOdometer;
                var endOdometer = EndOdometer;

                return Math.Round((endOdometer - startOdometer), 2);
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [Description("Início")]
        public DateTime StartTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [Description("Fim")]
        public DateTime EndTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tempo veículo Ligado")]
        public TimeSpan TotalEngineOnDuration { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tempo de ociosidade com motor Ligado")]
        public TimeSpan TotalIdlingDuration { get; set; }

        /// <summary>
        /// With a tolerance of zero or less, all idling counts; this includes the default 0 when
        /// the tolerance is never set, since it is not loaded. Otherwise the value is the sum of
        /// the idling events' TotalTime in seconds, and with a positive tolerance every event needs
        /// a TotalTime value, because .Value throws on null.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Tempo de ociosidade com motor Ligado acima da tolerância")]
        public TimeSpan TotalIdlingOverToleranceDuration => DeviceIdlingToleranceInSeconds <= 0
            ? TotalIdlingDuration
            : TimeSpan.FromSeconds(IdlingEvents?.Sum(x => x.TotalTime.Value) ?? 0);

        [BsonIgnoreIfNull]
        [Description("Eventos de ociosidade")]
        public List<DeviceEventLog> IdlingEvents { get; set; }

        [BsonIgnoreIfNull]
        [Description("Eventos de tempo em direção ininterrupta atingido")]
        public List<DeviceEventLog> UninterruptedDrivingEvents { get; set; }

        [BsonIgnoreIfNull]
        [Description("Início de Odometro")]
        public double StartOdometer { get; set; }

        [BsonIgnoreIfNull]
        [Description("Início de Odometro")]
        public double EndOdometer { get; set; }

        [BsonIgnore]
        [Description("Tolerância ociosidade em segundos")]
        public int DeviceIdlingToleranceInSeconds { get; set; }

        /// <summary>
        /// Both local times convert the stored UTC values through DateTimeUtil.ToLocal with one
        /// fixed EnumTimeZone value, whatever the device.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalStartTime =>
            DateTimeUtil.ToLocal(StartTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public DateTime LocalEndTime =>
            DateTimeUtil.ToLocal(EndTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        [Description("Nome do Motorista")]
        public string DriverName { get; set; }

        [BsonIgnore]
        [Description("Grupo do Motorista")]
        public string DriverGroup { get; set; }

        [BsonIgnore]
        [Description("Id Veículo")]
        public string DeviceId { get; set; }

        [BsonIgnore]
        [Description("Nome do Veículo")]
        public string DeviceName { get; set; }

        [BsonIgnore]
        [Description("Tempo veículo Ligado formatado")]
        public string TotalEngineOnDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalEngineOnDuration, false, true, true, false, false);

        [BsonIgnore]
        [Description("Tempo de ociosidade com motor Ligado formatado")]
        public string TotalIdlingDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalIdlingDuration, false, true, true, false, false);

        [BsonIgnore]
        [Description("Tempo de ociosidade com motor Ligado acima da tolerância formatado")]
        public string TotalIdlingOverToleranceDurationFormatted =>
            DateTimeUtil.GetFormattedTimeSpan(TotalIdlingOverToleranceDuration, false, true, true, false, false);

        [BsonIgnore]
        public bool? OutsidePeriod { get; set; } = null;

        [BsonIgnore]
        public bool IsInsideLastArea { get; set; } = false;
    }
}
