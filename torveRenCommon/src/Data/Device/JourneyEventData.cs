/*
 * One journey event with a start and an optional end, plus display strings and durations derived
 * from them.
 */
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device
{
    public class JourneyEventData
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Title { get; set; }
        public int Type { get; set; }
        public DateTime StartTime { get; set; }

        public string StartTimeString => StartTime.ToString("HH:mm");

        public DateTime? EndTime { get; set; }

        /// <summary>
        /// An open event with no end shows "-----" instead of a time.
        /// </summary>
        public string EndTimeString => EndTime?.ToString("HH:mm") ?? "-----";

        /// <summary>
        /// Without an end time the formatted duration is zero rather than the time elapsed so far.
        /// </summary>
        public string TotalTaken => EndTime != null ? DateTimeUtil.GetFormattedTimeSpan( EndTime.Value.Subtract(StartTime), true, false, false, false, false) : DateTimeUtil.GetFormattedTimeSpan(new TimeSpan(), true, false, false, false, false);
        
        public TimeSpan Taken => EndTime?.Subtract(StartTime) ?? new TimeSpan();
        
        public bool IsAutomaticMeal { get; set; }

        /// <summary>
        /// True when the end falls on a different day of the month from the start, for example
        /// 23:00 on the 5th to 01:30 on the 6th; an open event is never counted as multi-day.
        /// </summary>
        public bool MoreThanOneDay => EndTime != null && StartTime.Date.Day != EndTime.Value.Date.Day;
        
        public string StartLocation { get; set; }
        
        public string EndLocation { get; set; }
    }
}
