/*
 * Holds six journey totals as TimeSpans, each paired with a display string built by
 * DateTimeUtil.GetFormattedTimeSpan with the same flag arguments.
 */
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device
{
    public class JourneyTotalData
    {
        public TimeSpan TotalJourney { get; set; }

        /// <summary>
        /// Only a span longer than zero minutes is formatted; zero or a negative span shows
        /// "--------", so an empty total and an unset one look alike. The other five formatted
        /// properties follow this same rule.
        /// </summary>
        public string TotalJourneyFormatted => TotalJourney.TotalMinutes > 0  ? DateTimeUtil.GetFormattedTimeSpan(TotalJourney, true, false, false, false, false) : "--------";

        public TimeSpan TotalExtraHour { get; set; }

        public string TotalExtraHourFormatted => TotalExtraHour.TotalMinutes > 0 ? DateTimeUtil.GetFormattedTimeSpan(TotalExtraHour, true, false, false, false, false) : "--------";

        public TimeSpan TotalMeal { get; set; }

        public string TotalMealFormatted => TotalMeal.TotalMinutes > 0 ? DateTimeUtil.GetFormattedTimeSpan(TotalMeal, true, false, false, false, false) : "--------";

        public TimeSpan TotalRest { get; set; }

        public string TotalRestFormatted => TotalRest.TotalMinutes > 0 ? DateTimeUtil.GetFormattedTimeSpan(TotalRest, true, false, false, false, false) : "--------";

        public TimeSpan TotalWait { get; set; }

        public string TotalWaitFormatted => TotalWait.TotalMinutes > 0 ? DateTimeUtil.GetFormattedTimeSpan(TotalWait, true, false, false, false, false) : "--------";

        public TimeSpan TotalDirection { get; set; }

        public string TotalDirectionFormatted => TotalDirection.TotalMinutes > 0 ? DateTimeUtil.GetFormattedTimeSpan(TotalDirection, true, false, false, false, false) : "--------";
    }
}
