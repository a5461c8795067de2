/*
 * Pairs a journey event type with its date text.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device
{
    public class NewJourneyData
    {
        public string DateTime { get; set; }

        /// <summary>
        /// Parses the text with the current culture on every read and treats it as South America
        /// Standard Time before converting to UTC; unparseable text throws FormatException.
        /// </summary>
        public DateTime DateTimeUtc =>  DateTimeUtil.ToUtc(System.DateTime.Parse(DateTime), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        public EnumDriverJourneyType Type { get; set; }
    }
}
