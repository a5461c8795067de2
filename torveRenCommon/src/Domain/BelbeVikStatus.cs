/*
 * Snapshot of a device's reported state at DateTime: ignition, antenna, signal, speed, battery and
 * position. In-memory helpers convert the time to the South America zone and describe its age in
 * Portuguese text.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class BelbeVikStatus
    {
        public bool Igntion { get; set; }

        public bool Antenna { get; set; }

        public ulong Imei { get; set; }

        public short Rssi { get; set; }

        public float Speed { get; set; }

        public float Rpm { get; set; }

        public float Battery { get; set; }

        [BsonIgnoreIfNull]
        public float? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public float? Longitude { get; set; }

        /// <summary>
        /// Not nullable, so it is always stored; TimeElapsed subtracts it from DateTimeUtil.UtcNow.
        /// </summary>
        public DateTime DateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalDateTime { get { return this.DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }

        [BsonIgnore]
        public TimeSpan TimeElapsed
        {
            get
            {
                return DateTimeUtil.UtcNow.Subtract(this.DateTime);
            }
        }

        /// <summary>
        /// The largest non-zero unit wins: 3 hours 10 minutes gives "mais de 3 horas", and 45
        /// seconds gives "45 segundos " with a trailing space. A negative span gives an empty
        /// string.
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
                else if(TimeElapsed.Seconds > 0 )
                {
                    return TimeElapsed.Seconds.ToString() + " segundos ";
                }

                return formattedTimeElapsed;
            }
        }

        [BsonIgnoreIfNull]
        public EnumNetwork? Network { get; set; }

        /// <summary>
        /// Network is nullable, so a missing value gives an empty string rather than an exception.
        /// </summary>
        [BsonIgnore]
        public string NetworkName { get { return this.Network.ToString(); } }

        [BsonIgnoreIfNull]
        public short? NetworkStrength { get; set; }

        [BsonIgnoreIfNull]
        public string Ssid { get; set; }

        [BsonIgnoreIfNull]
        public int? TComStatus { get; set; }
    }
}
