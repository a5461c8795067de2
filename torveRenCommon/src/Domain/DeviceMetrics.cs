/*
 * Defines the MongoDB document shapes for device metrics, along with read-only values derived from
 * them for display. DeviceMetric stores per-device totals such as seconds, distances and counts.
 * Its [BsonIgnore] members are either filled in memory by callers or computed on every read from
 * the stored seconds, becoming TimeSpans, formatted text, hours and liters through DateTimeUtil.
 * DeviceMetricNew is a timestamped record tied to a device, with an optional driver and area, and
 * holds DeviceMetricParameter samples that each carry a DeviceMetricPosition. Because the getters
 * compute and never store, stored fields and in-memory inputs such as FuelTypeIdlingMultiplier and
 * DayOfWeek must be set before the derived values are read.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.ComponentModel;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Per-device aggregate for a period. The persisted fields are raw counts, seconds and
    /// distances; every string, TimeSpan, hours and liters member is derived from them and left out
    /// of the stored document by [BsonIgnore].
    /// </summary>
    public class DeviceMetric
    {
        [BsonId]
        public ObjectId ID { get; set; }
        /// <summary>
        /// Marked [BsonRequired], so the driver throws while deserializing a document that lacks
        /// this element.
        /// </summary>
        [BsonRequired]
        public ObjectId ID_Device { get; set; }



        [BsonIgnoreIfNull]
        public double AverageSpeed { get; set; }
        /// <summary>
        /// The only nullable speed on this type; AverageSpeedExceededFormatted turns a null here
        /// into 0.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? AverageSpeedExceeded { get; set; }
        [BsonIgnoreIfNull]
        public double MaxSpeed { get; set; }
        [BsonIgnoreIfNull]
        public double Distance { get; set; }
        [BsonIgnoreIfNull]
        public double DistanceOutOfAllowedPeriod { get; set; }


        [BsonIgnoreIfNull]
        public double DistanceTraveledOverMaximumSpeed { get; set; }
        [BsonIgnoreIfNull]
        public double DistanceTraveledOnSlowRunning { get; set; }
        [BsonIgnoreIfNull]
        [Description("In Liters")]
        public double TotalFuelConsumption { get; set; }
        [BsonIgnoreIfNull]
        public int TotalTimeOnSlowRunningInSeconds { get; set; }
        [BsonIgnoreIfNull]
        public int TotalOnPercentage { get; set; }
        [BsonIgnoreIfNull]
        public int TotalOffPercentage { get; set; }
        [BsonIgnoreIfNull]
        public int TotalTimeInSeconds { get; set; }
        /// <summary>
        /// Source of both moving-time strings and the subtrahend in TotalIdlingTimeInSeconds, so
        /// renaming it changes the stored element name and all three computations.
        /// </summary>
        [BsonIgnoreIfNull]
        public int TotalTimOnMovingInSeconds { get; set; }
        [BsonIgnoreIfNull]
        public int TotalTimeEngineOnInSeconds { get; set; }
        [BsonIgnoreIfNull]
        public int TotalOnOutOfAllowedPeriod { get; set; }
        [BsonIgnoreIfNull]
        public int TotalIdlingTimeWithToleranceInSeconds { get; set; }
        [BsonIgnoreIfNull]
        public int TotalIdlingTimeOnlyOverToleranceInSeconds { get; set; }

        /// <summary>
        /// Each formatter below wraps a stored seconds count in TimeSpan.FromSeconds and hands it
        /// to DateTimeUtil with a fixed set of flags. Members sharing a flag pattern, such as the
        /// Short variants, render alike.
        /// </summary>
        [BsonIgnore]
        public string TotalTime => DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromSeconds(TotalTimeInSeconds),
            true, false, false, false, false);

        [BsonIgnore]
        public string TotalTimeShort => DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromSeconds(TotalTimeInSeconds),
            false, false, true, false, false);

        [BsonIgnore]
        public string TotalTimeMoving => DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromSeconds(TotalTimOnMovingInSeconds),
            true, false, true, false, false);

        [BsonIgnore]
        public string TotalTimeMovingShort => DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromSeconds(TotalTimOnMovingInSeconds),
            false, false, true, false, false);

        [BsonIgnore]
        public TimeSpan TotalTimeOnSlowRunningTimeSpan => TimeSpan.FromSeconds(TotalTimeOnSlowRunningInSeconds);
        [BsonIgnore]
        public string TotalTimeOnSlowRunning => DateTimeUtil.GetFormattedTimeSpan(TotalTimeOnSlowRunningTimeSpan, true, false, true, false, false);

        [BsonIgnore]
        public string TotalTimeOnSlowRunningShort => DateTimeUtil.GetFormattedTimeSpan(TotalTimeOnSlowRunningTimeSpan, false, false, true, false, false);
        [BsonIgnore]
        public string TotalTimeEngineOnShort => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimeEngineOnInSeconds), false, false, true, false, false);
        /// <summary>
        /// Converts seconds to hours rounded to three decimals, e.g. 5400 s gives 1.5 and 1000 s
        /// gives 0.278.
        /// </summary>
        [BsonIgnore]
        public double TotalTimeEngineOnInHours => Math.Round(TimeSpan.FromSeconds(TotalTimeEngineOnInSeconds).TotalHours, 3);

        /// <summary>
        /// Same hours conversion as TotalTimeEngineOnInHours, applied to the idling seconds beyond
        /// tolerance through their TimeSpan.
        /// </summary>
        [BsonIgnore]
        public double TotalIdlingTimeOnlyOverToleranceInHours => Math.Round(TotalIdlingTimeOnlyOverToleranceInTimeSpan.TotalHours, 3);

        #region Stops and Visits
        [BsonIgnoreIfNull]
        public int NumberOfStopsOn { get; set; }
        [BsonIgnoreIfNull]
        public int NumberOfVisits { get; set; }
        #endregion

        #region Points
        [BsonIgnoreIfNull]
        public List<DevicePointMetric> Points { get; set; }
        #endregion

        #region Alerts
        /// <summary>
        /// Not persisted, so this count is zero after loading until a caller sums it in memory.
        /// </summary>
        [BsonIgnore]
        public int TotalAlerts { get; set; }
        [BsonIgnoreIfNull]
        public int NumberIdlingTimeAlerts { get; set; }
        [BsonIgnoreIfNull]
        public int NumberOfSpeedExceed { get; set; }
        [BsonIgnoreIfNull]
        public int NumberOfRpmMovingExceed { get; set; }
        [BsonIgnoreIfNull]
        public int NumberOfRpmStoppedExceed { get; set; }
        [BsonIgnoreIfNull]
        public int NumberOfSpeedRpmExceed { get; set; }

        #region Time With Speed Exceeded
        /// <summary>
        /// Held only in memory; the TimeSpan and Short text below read it, so they stay at zero
        /// until it is assigned.
        /// </summary>
        [BsonIgnore]
        public int TotalTimeWithSpeedExceededInSeconds { get; set; }
        [BsonIgnore]
        public TimeSpan TotalTimeWithSpeedExceededTimeSpan => TimeSpan.FromSeconds(TotalTimeWithSpeedExceededInSeconds);
        [BsonIgnore]
        public string TotalTimeWithSpeedExceededShort => DateTimeUtil.GetFormattedTimeSpan(TotalTimeWithSpeedExceededTimeSpan, false, false, true, false, false);
        #endregion

        #region Time With Idling
        /// <summary>
        /// In-memory idling-event total, kept apart from TotalIdlingTimeInSeconds, which is derived
        /// from engine and moving time instead.
        /// </summary>
        [BsonIgnore]
        public int TotalTimeIdlingEventsInSeconds { get; set; }
        [BsonIgnore]
        public TimeSpan TotalTimeIdlingEventsInSecondsTimeSpan => TimeSpan.FromSeconds(TotalTimeIdlingEventsInSeconds);
        [BsonIgnore]
        public string TotalTimeIdlingEventsShort => DateTimeUtil.GetFormattedTimeSpan(TotalTimeIdlingEventsInSecondsTimeSpan, false, false, true, false, false);
        #endregion
        #endregion

        #region Directions
        [BsonIgnoreIfNull]
        public List<DeviceDirection> Directions { get; set; }
        #endregion

        #region Stops
        [BsonIgnoreIfNull]
        public List<DeviceStop> Stops { get; set; }
        #endregion

        #region Device Metric Roads Summary
        [Obsolete]
        [BsonIgnore]
        public DeviceMetricRoadsSummary DeviceMetricRoadsSummary { get; set; }
        #endregion

        [BsonIgnore]
        public string DeviceName { get; set; }
        [BsonIgnore]
        public string GroupName { get; set; }
        /// <summary>
        /// When null, the element is omitted from the document, and PeriodOfMovementFormatted falls
        /// back to its first fixed message.
        /// </summary>
        [BsonIgnoreIfNull]
        public Period PeriodOfMovement { get; set; }

        [BsonIgnoreIfNull]
        public double? StartOdometer { get; set; }

        [BsonIgnoreIfNull]
        public double? EndOdometer { get; set; }
        /// <summary>
        /// Chooses among four texts. A null period and a disabled period each get a fixed message.
        /// With InvertHour true, the allowed time wraps midnight: for Start 6 and End 22 the text
        /// covers 00:00 to 6:00 and 22:00 to 00:00. Otherwise it covers Start to End.
        /// </summary>
        [BsonIgnore]
        public string PeriodOfMovementFormatted
        {
            get
            {
                if (PeriodOfMovement == null)
                    return "Sem Permissão ou não configurado";

                if (!PeriodOfMovement.Enabled)
                    return "Proibido o dia todo";

                // InvertHour is compared to true after the null check, so both null and false take
                // the plain Start-to-End branch.
                if (PeriodOfMovement.InvertHour != null && PeriodOfMovement.InvertHour == true)
                    return $"00:00 às {PeriodOfMovement.Start}:00 e {PeriodOfMovement.End}:00 às 00:00";
                else
                    return $"{PeriodOfMovement.Start}:00 às {PeriodOfMovement.End}:00";
            }
        }

        [BsonIgnore]
        public EnumFipeType? Type { get; set; }
        /// <summary>
        /// Not persisted. It must be set before either liters property is read; left at 0, both
        /// report 0 liters.
        /// </summary>
        [BsonIgnore]
        public double FuelTypeIdlingMultiplier { get; set; }

        /// <summary>
        /// Idling is engine-on time minus moving time, floored at zero. For example, engine 3600 s
        /// and moving 2700 s give 900 s, while engine 1000 s and moving 1200 s give 0 rather than a
        /// negative value.
        /// </summary>
        [BsonIgnore]
        public int TotalIdlingTimeInSeconds =>
            TotalTimeEngineOnInSeconds - TotalTimOnMovingInSeconds >= 0 ? TotalTimeEngineOnInSeconds - TotalTimOnMovingInSeconds : 0;

        [BsonIgnore]
        public TimeSpan TotalIdlingTimeInTimeSpan => TimeSpan.FromSeconds(TotalIdlingTimeInSeconds);

        [BsonIgnore]
        public string TotalIdlingTime => DateTimeUtil.GetFormattedTimeSpan(
            TotalIdlingTimeInTimeSpan,
            true, false, false, false, false);

        /// <summary>
        /// If DateTimeUtil returns empty text for the idling span, this yields "0". Otherwise it
        /// yields hours rounded to three decimals plus "h", e.g. 900 s gives "0.25h".
        /// </summary>
        [BsonIgnore]
        public string TotalIdlingTimeFormatted => TotalIdlingTime != "" ? $"{Math.Round(TotalIdlingTimeInTimeSpan.TotalHours, 3)}h" : "0";

        /// <summary>
        /// The Description attribute records the unit as seconds; the TimeSpan, text and hours
        /// members below all read this value.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public int TotalTimeOverMaximumSpeed { get; set; }
        [BsonIgnore]
        public TimeSpan TotalTimeOverMaximumSpeedTimeSpan => TimeSpan.FromSeconds(TotalTimeOverMaximumSpeed);
        [BsonIgnore]
        public string TotalTimeOverMaximumSpeedInCursive => DateTimeUtil.GetFormattedTimeSpan(
                TotalTimeOverMaximumSpeedTimeSpan,
                true, false, false, false, false);
        /// <summary>
        /// Same rule as TotalIdlingTimeFormatted: "0" when the formatted span is empty, else
        /// rounded hours with "h", e.g. 7200 s gives "2h".
        /// </summary>
        [BsonIgnore]
        public string TotalTimeOverMaximumSpeedFormatted => TotalTimeOverMaximumSpeedInCursive != "" ? $"{Math.Round(TotalTimeOverMaximumSpeedTimeSpan.TotalHours, 3)}h" : "0";

        [BsonIgnore]
        public string TotalIdlingTimeWithToleranceFormatted => TotalIdlingTime != "" ? $"{Math.Round(TotalIdlingTimeWithToleranceInTimeSpan.TotalHours, 3)}h" : "0";

        [BsonIgnore]
        public TimeSpan TotalIdlingTimeWithToleranceInTimeSpan => TimeSpan.FromSeconds(TotalIdlingTimeWithToleranceInSeconds);

        [BsonIgnore]
        public TimeSpan TotalIdlingTimeOnlyOverToleranceInTimeSpan => TimeSpan.FromSeconds(TotalIdlingTimeOnlyOverToleranceInSeconds);

        [BsonIgnore]
        public string TotalIdlingTimeWithTolerance => DateTimeUtil.GetFormattedTimeSpan(
            TotalIdlingTimeWithToleranceInTimeSpan,
            true, false, false, false, false);

        [BsonIgnore]
        public string TotalIdlingTimeWithToleranceShort => DateTimeUtil.GetFormattedTimeSpan(
            TotalIdlingTimeWithToleranceInTimeSpan,
            false, false, true, false, false);

        [BsonIgnore]
        public string TotalIdlingTimeOnlyOverToleranceShort => DateTimeUtil.GetFormattedTimeSpan(
            TotalIdlingTimeOnlyOverToleranceInTimeSpan,
            false, false, true, false, false);

        [BsonIgnore]
        public string TotalIdlingTimeShort => DateTimeUtil.GetFormattedTimeSpan(
            TotalIdlingTimeInTimeSpan,
            false, false, true, false, false);



        /// <summary>
        /// Liters are hours times FuelTypeIdlingMultiplier times 1.1, rounded to two decimals. For
        /// 900 s (0.25 h) and a multiplier of 2.0, that is 0.25 × 2.2 = 0.55.
        /// </summary>
        [BsonIgnore]
        public double TotalIdlingTimeConsumedInLiters => Math.Round(TotalIdlingTimeInTimeSpan.TotalHours * (FuelTypeIdlingMultiplier * 1.1), 2);

        /// <summary>
        /// Same liters formula as above, applied to the idling time that includes tolerance.
        /// </summary>
        [BsonIgnore]
        public double TotalIdlingTimeWithToleranceConsumedInLiters => Math.Round(TotalIdlingTimeWithToleranceInTimeSpan.TotalHours * (FuelTypeIdlingMultiplier * 1.1), 2);

        /// <summary>
        /// A null AverageSpeedExceeded becomes 0. ToString uses the current culture, so the decimal
        /// separator depends on the thread's culture.
        /// </summary>
        [BsonIgnore]
        public string AverageSpeedExceededFormatted => Math.Round(AverageSpeedExceeded.GetValueOrDefault(), 2).ToString();



        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartTime { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Stored with kind Unspecified, so it is not converted by ToLocal the way StartTime and
        /// EndTime are. FormattedDateTime prints it as-is.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime Date { get; set; }
        /// <summary>
        /// Both null and DateTime.MinValue map to null instead of being converted, so an unset
        /// start never becomes a shifted MinValue.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalStartTime => StartTime == null
            || StartTime == DateTime.MinValue ? null
            : StartTime.Value.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        /// <summary>
        /// Prints "00:00" when LocalStartTime is null, which makes a missing start look the same as
        /// one at exact local midnight.
        /// </summary>
        [BsonIgnore]
        public string LocalStartTimeFormatted => LocalStartTime?.ToString("HH:mm") ?? "00:00";
        [BsonIgnore]
        public DateTime? LocalEndTime => EndTime == null
            || EndTime == DateTime.MinValue ? null
            : EndTime.Value.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public string LocalEndTimeFormatted => LocalEndTime?.ToString("HH:mm") ?? "00:00";
        [BsonIgnore]
        public List<DeviceEventLog> EventsLogs { get; set; }
        /// <summary>
        /// Example result: "05/03/2024(08:15 - 17:40)". The date comes from Date and the times from
        /// the converted start and end.
        /// </summary>
        [BsonIgnore]
        public string FormattedDateTime => $"{Date:dd/MM/yyyy}({LocalStartTimeFormatted} - {LocalEndTimeFormatted})";
        /// <summary>
        /// Uses the DayOfWeek property instead of computing it from Date. DayOfWeek is not
        /// persisted and defaults to Sunday, so it must be assigned after loading.
        /// </summary>
        [BsonIgnore]
        public string DayName => DateTimeUtil.GetDayName(Date, DayOfWeek, true);
        [BsonIgnore]
        public DayOfWeek DayOfWeek { get; set; }

        [BsonIgnoreIfNull]
        public double? IdlingConsumption { get; set; }
    }

    /// <summary>
    /// Only ID_Device reaches the database; the name, the metric and the weekly list are all
    /// [BsonIgnore] and are filled in memory.
    /// </summary>
    public class DeviceMetricGroupedByWeek
    {
        [BsonRequiredAttribute]
        public ObjectId ID_Device { get; set; }
        [BsonIgnore]
        public string DeviceName { get; set; }
        [BsonIgnore]
        public DeviceMetric Metrics { get; set; }
        [BsonIgnore]
        public List<DeviceMetric> MetricsGroupedByWeek { get; set; }
    }

    /// <summary>
    /// One timestamped metric record. Its DeviceId, optional DriverId and AreaId, and DateTime are
    /// all marked "Primary Key" through Description attributes. Its measures are nullable and
    /// omitted from the document when null.
    /// </summary>
    public class DeviceMetricNew
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        [Description("Primary Key")]
        public ObjectId DeviceId { get; set; }
        [BsonIgnoreIfNull]
        [Description("Primary Key")]
        public ObjectId? DriverId { get; set; }
        [BsonIgnoreIfNull]
        public string DriverName { get; set; }
        [BsonIgnoreIfNull]
        [Description("Primary Key")]
        public ObjectId? AreaId { get; set; }
        [BsonIgnoreIfNull]
        public string AreaCode { get; set; }
        [BsonIgnoreIfNull]
        public string AreaName { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? AreaTypeId { get; set; }
        [BsonIgnoreIfNull]
        public string AreaTypeName { get; set; }
        [BsonRequired]
        [Description("Primary Key")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }


        /// <summary>
        /// Shifts the stored UTC DateTime into the E_SOUTH_AMERICA_STANDARD_TIME zone through the
        /// ToLocal extension; this is recomputed on each read.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull]
        public double? AverageSpeed { get; set; }
        [BsonIgnoreIfNull]
        public double? MaxSpeed { get; set; }

        [BsonIgnoreIfNull]
        [Description("Km")]
        public double? Odometer { get; set; }
        [BsonIgnoreIfNull]
        [Description("Km")]
        public double? OdometerPeriodNotAllowed { get; set; }

        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public double? IgnitionTime { get; set; }
        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public double? EngineTime { get; set; }
        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public double? SpeedExceedTime { get; set; }
        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public double? IdlingTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public double? MovingTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public double? EngineTimePeriodNotAllowed { get; set; }

        [BsonIgnoreIfNull]
        public Period PeriodAllowed { get; set; }

        /// <summary>
        /// Unlike PeriodOfMovementFormatted, a null period here means the whole day, and InvertHour
        /// is not consulted. The text uses the StartForVisualizationOnly and
        /// EndForVisualizationOnly values instead of Start and End.
        /// </summary>
        [BsonIgnore]
        public string PeriodAllowedFormatted
        {
            get
            {
                if (PeriodAllowed == null)
                    return "0:00 às 23:59";

                if (!PeriodAllowed.Enabled)
                    return "Proibido o dia todo";

                return $"{PeriodAllowed.StartForVisualizationOnly}:00 às {PeriodAllowed.EndForVisualizationOnly}:00";
            }
        }

        [BsonIgnoreIfNull]
        public List<DeviceMetricParameter> Parameters { get; set; }
    }

    /// <summary>
    /// One sample within a DeviceMetricNew. DateTime, IgnitionOn and Position are [BsonRequired],
    /// so a stored sample missing any of them fails to deserialize.
    /// </summary>
    public class DeviceMetricParameter
    {
        /// <summary>
        /// [JsonIgnore] keeps the UTC value out of Newtonsoft JSON output. LocalDateTime has no
        /// such attribute and is serialized in its place.
        /// </summary>
        [BsonRequired]
        [JsonIgnore]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalDateTime => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull]
        public EnumPositionStatus? Status { get; set; }
        /// <summary>
        /// As a HashSet, this holds each event type at most once per sample; adding a duplicate has
        /// no effect.
        /// </summary>
        [BsonIgnoreIfNull]
        public HashSet<EnumEventLogType> Events { get; set; }
        [BsonIgnoreIfNull]
        public bool Online { get; set; }
        [BsonRequired]
        public bool IgnitionOn { get; set; }
        [BsonIgnoreIfNull]
        public double? Speed { get; set; }
        [BsonIgnoreIfNull]
        public double? Rpm { get; set; }
        [BsonIgnoreIfNull]
        public double? Odometer { get; set; }
        [BsonIgnoreIfNull]
        public DeviceMacroInput Macro { get; set; }
        [BsonRequired]
        public DeviceMetricPosition Position { get; set; }
    }

    public class DeviceMetricPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Holds macro entries and a free-text observation; the only derived member joins the macros
    /// into one display line.
    /// </summary>
    public class DeviceMetricControlAreaJustification
    {
        [BsonIgnoreIfNull]
        public HashSet<KeyValueData<int, string>> Macros { get; set; }

        /// <summary>
        /// Null or empty input gives an empty string. Otherwise each entry becomes "Key: Value"
        /// joined by " | ", e.g. "1: A | 2: B". The order follows HashSet enumeration, which is not
        /// guaranteed to match insertion order.
        /// </summary>
        [BsonIgnore]
        public string MacrosFormatted =>
            Macros == null || Macros.Count == 0
                ? string.Empty
                : string.Join(" | ", Macros.Select(x => $"{x.Key}: {x.Value}"));

        [BsonIgnoreIfNull]
        public string Observation { get; set; }
    }
}
