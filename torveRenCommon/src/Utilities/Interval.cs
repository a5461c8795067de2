/*
 * Represents a span between two UTC instants and offers ready-made spans (last hour, today, last
 * week, all time and so on), each recomputed from DateTimeUtil.Now on every access. Day-based
 * presets build local day boundaries, then pass them through DateTimeUtil.ToUtc with the E. South
 * America zone. Presets and AddDays go through the two-date constructor, which enforces order and
 * UTC Kind.
 */
using System;
using System.Diagnostics;

namespace _torveRen.Common.Utilities
{
    [DebuggerDisplay("{Start} to {End}")]
    public class Interval
    {
        private const string formatStart = "dd/MM/yyyy 00:00:00";
        private const string formatEnd = "dd/MM/yyyy 23:59:59";
        private static readonly System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("pt-BR");


        private static DateTime CurrentTime => DateTimeUtil.Now;
        private static DateTime LastHourStart => DateTimeUtil.ToUtc(CurrentTime.AddHours(-1), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        private static DateTime Last24HoursStart => DateTimeUtil.ToUtc(CurrentTime.AddHours(-24), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        private static DateTime LastHourEnd => DateTimeUtil.ToUtc(CurrentTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Formatting now with a fixed 00:00:00 time and parsing it back with pt-BR drops the time
        /// of day, so at 14:30 this yields 00:00:00 of today before ToUtc is applied.
        /// </summary>
        private static DateTime DayStart => DateTimeUtil.ToUtc(DateTime.Parse(CurrentTime.ToString(formatStart), cultureInfo), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Start of LastWeek: today's midnight moved back seven days.
        /// </summary>
        private static DateTime DateTime => DateTimeUtil.ToUtc(DateTime.Parse(CurrentTime.ToString(formatStart), cultureInfo).AddDays(-7), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        private static DateTime MonthStart => DateTimeUtil.ToUtc(DateTime.Parse(CurrentTime.ToString(formatStart), cultureInfo).AddMonths(-1), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        private static DateTime YearStart => DateTimeUtil.ToUtc(DateTime.Parse(CurrentTime.ToString(formatStart), cultureInfo).AddYears(-1), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Start of All: today's midnight moved back a thousand years, so it serves as a far-past
        /// lower bound.
        /// </summary>
        private static DateTime StartTime => DateTimeUtil.ToUtc(DateTime.Parse(CurrentTime.ToString(formatStart), cultureInfo).AddYears(-1000), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Shared end of Today and the multi-day presets, so LastWeek, LastMonth and LastYear cover
        /// the whole of today up to 23:59:59.
        /// </summary>
        private static DateTime EndTime => DateTimeUtil.ToUtc(DateTime.Parse(CurrentTime.ToString(formatEnd), cultureInfo), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        public static Interval LastHour => new Interval(LastHourStart, LastHourEnd);

        public static Interval Last24Hours => new Interval(Last24HoursStart, LastHourEnd);

        public static Interval Today => new Interval(DayStart, EndTime);

        /// <summary>
        /// Both bounds shift back one day, giving yesterday's 00:00:00 to 23:59:59.
        /// </summary>
        public static Interval Yesterday => new Interval(DayStart.AddDays(-1), EndTime.AddDays(-1));

        public static Interval LastWeek => new Interval(DateTime, EndTime);

        public static Interval LastMonth => new Interval(MonthStart, EndTime);

        public static Interval LastYear => new Interval(YearStart, EndTime);

        public static Interval All => new Interval(StartTime, EndTime);

        /// <summary>
        /// Only the calendar date of the argument is used; its time and Kind are ignored, and the
        /// bounds are set directly without the two-date constructor's checks.
        /// </summary>
        public Interval(DateTime date)
        {
            Start = DateTimeUtil.ToUtc(new DateTime(date.Year, date.Month, date.Day, 0, 0, 0), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            End = DateTimeUtil.ToUtc(new DateTime(date.Year, date.Month, date.Day, 23, 59, 59), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }

        public Interval(DateTime startDateTime, DateTime endDateTime)
        {
            // An inverted range is rejected before the Kind checks, and equal bounds are allowed.
            if (startDateTime > endDateTime)
                throw new Exception($"The start DateTime ({startDateTime.ToString()}) cannot be greater than the end DateTime ({endDateTime.ToString()})");

            if (startDateTime.Kind != DateTimeKind.Utc)
                throw new Exception($"The start DateTime ({startDateTime.ToString()}) is not in UTC format");

            if (endDateTime.Kind != DateTimeKind.Utc)
                throw new Exception($"The end DateTime ({endDateTime.ToString()}) is not in UTC format");

            // An end at minute 59 with zero seconds is stretched to the end of that minute, e.g.
            // 23:59:00 becomes 23:59:59; this applies at any hour, so 10:59:00 becomes 10:59:59.
            if (endDateTime.Minute == 59 && endDateTime.Second == 0)
                endDateTime = endDateTime.AddSeconds(59);

            Start = startDateTime;
            End = endDateTime;
        }

        public DateTime Start { get; }
        public DateTime End { get; }

        /// <summary>
        /// Shifts both bounds through the main constructor, so validation and the :59 adjustment
        /// run again on the result.
        /// </summary>
        public Interval AddDays(int value) => new Interval(Start.AddDays(value), End.AddDays(value));
    }
}
