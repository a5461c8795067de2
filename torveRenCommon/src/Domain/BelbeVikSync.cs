/*
 * Holds the index, optional position and optional time of a sync message, with in-memory helpers
 * that derive the local time and age from that optional time.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class BelbeVikSync
    {
        public ushort Index { get; set; }

        [BsonIgnoreIfNull]
        public float? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public float? Longitude { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? DateTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalDateTime { get 
            {
                // The null-conditional call yields null instead of converting when no DateTime is
                // set.
                return this.DateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            } 
        }

        /// <summary>
        /// Returns TimeSpan.Zero when no time is set, which FormattedTimeElapsed then renders as an
        /// empty string. Otherwise returns the span from the set time to DateTimeUtil.UtcNow.
        /// </summary>
        [BsonIgnore]
        public TimeSpan TimeElapsed
        {
            get
            {
                if (this.DateTime == null)
                {
                    return TimeSpan.Zero;
                }
                DateTime localDateTime = DateTime.Value;
                return DateTimeUtil.UtcNow.Subtract(localDateTime);
            }
        }

        /// <summary>
        /// The largest non-zero unit wins, so 2 days 4 hours gives "mais de 2 dias". Each condition
        /// re-reads TimeElapsed and so recomputes it against the current time.
        /// </summary>
        [BsonIgnore]
        public string FormattedTimeElapsed
        {
            get
            {
                string formattedTimeElapsed = "";

                if (TimeElapsed.Days > 0)
                {
                    return "mais de " + TimeElapsed.Days.ToString() + " dias";
                }

                else if (TimeElapsed.Hours > 0)
                {
                    return "mais de " + TimeElapsed.Hours.ToString() + " horas";

                }

                else if (TimeElapsed.Seconds > 0 && TimeElapsed.Minutes > 0)
                {
                    return "mais de " + TimeElapsed.Minutes.ToString() + " minutos";

                }
                else if (TimeElapsed.Seconds > 0)
                {
                    return TimeElapsed.Seconds.ToString() + " segundos ";
                }

                return formattedTimeElapsed;
            }
        }
    }
}
