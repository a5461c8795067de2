namespace _torveRen.Common.Utilities
{
    public static class IntervalExtensions
    {
        private const string formatStart = "dd/MM/yyyy 00:00:00";
        private const string formatEnd = "dd/MM/yyyy 23:59:59";

        /// <summary>
        /// The literal times in the formats show whole days even for hour ranges, in the machine's
        /// local zone.
        /// </summary>
        public static string ToLocalAsString(this Interval interval)
        {
            return $"{interval.Start.ToLocalTime().ToString(formatStart)} à {interval.End.ToLocalTime().ToString(formatEnd)}";
        }

        /// <summary>
        /// One local date (midnight, E. South America) per calendar day the interval touches, from
        /// the day of Start to the day of End.
        /// </summary>
        public static IEnumerable<DateTime> Each(this Interval interval)
        {
            for (var day = interval.Start.ToLocal().Date; day <= interval.End.ToLocal().Date; day = day.AddDays(1))
                yield return day;
        }
    }
}
