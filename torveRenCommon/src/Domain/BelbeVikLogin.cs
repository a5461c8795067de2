/*
 * Describes a device login: identifiers, network and licence details, and a login timestamp, plus
 * read-only properties derived for display. ExpDate is a day/month/two-digit-year string that
 * ExpiredLicense and ExpDateAsDateTime parse in the same way. DateTime drives LocalDateTime,
 * TimeElapsed and FormattedTimeElapsed. None of the derived values is stored.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using static _torveRen.Common.Utilities.DateTimeUtil;

namespace _torveRen.Common.Domain
{
    public class BelbeVikLogin
    {
        /// <summary>
        /// A non-nullable enum is never null, so BsonIgnoreIfNull has no effect and Code is always
        /// stored; the same holds for Rssi, Imei and DateTime.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumBelbeVikLoginCode Code { get; set; }

        [BsonIgnore]
        public string CodeName { get { return this.Code.ToString(); } }

        [BsonIgnoreIfNull]
        public short Rssi { get; set; }

        [BsonIgnoreIfNull]
        public ulong Imei { get; set; }

        [BsonIgnoreIfNull]
        public string Iccid { get; set; }

        [BsonIgnoreIfNull]
        public string MacId { get; set; }

        [BsonIgnoreIfNull]
        public string Ssid { get; set; }

        [BsonIgnoreIfNull]
        public string TcomSerialNumber { get; set; }

        [BsonIgnoreIfNull]
        public string TcomVersion { get; set; }

        [BsonIgnoreIfNull]
        public string TcomFlag { get; set; }

        [BsonIgnoreIfNull]
        public string ExpDate { get; set; }

        /// <summary>
        /// Splits ExpDate on '/' and builds a date, so "05/03/24" becomes 5 March 2024. The licence
        /// counts as expired only from the following day, because today's date must be strictly
        /// later. Input longer than four characters that is not three numeric parts makes int.Parse
        /// or the indexing throw. An impossible day or month makes the DateTime constructor throw.
        /// </summary>
        [BsonIgnore]
        public bool ExpiredLicense
        {
            get
            {
                // check whether we have a plausible value for ExpDate
                if (ExpDate != null && ExpDate.Length > 4)
                {
                    // expected format is day/month/two-digit year
                    string[] expDateEntries = ExpDate.Split('/');
                    int expDay = int.Parse(expDateEntries[0]);
                    int expMonth = int.Parse(expDateEntries[1]);
                    int expYear = 2000 + int.Parse(expDateEntries[2]);
                    DateTime expDateAsDate = new DateTime(expYear, expMonth, expDay);
                    return DateTimeUtil.Now.Date > expDateAsDate;
                }
                else
                {
                    // if there is no value for that date we simply are not able to check it.
                    return false;
                }
            }
        }

        /// <summary>
        /// Parses ExpDate exactly as ExpiredLicense does and throws on the same malformed input.
        /// The built date has unspecified kind, so ToUniversalTime treats it as machine-local time
        /// and shifts it by that zone's offset.
        /// </summary>
        [BsonIgnore]
        public DateTime? ExpDateAsDateTime
        {
            get
            {
                // check whether we have a plausible value for ExpDate
                if (ExpDate != null && ExpDate.Length > 4)
                {
                    // expected format is day/month/two-digit year
                    string[] expDateEntries = ExpDate.Split('/');
                    int expDay = int.Parse(expDateEntries[0]);
                    int expMonth = int.Parse(expDateEntries[1]);
                    int expYear = 2000 + int.Parse(expDateEntries[2]);
                    DateTime expDateAsDate = new DateTime(expYear, expMonth, expDay);
                    return expDateAsDate.ToUniversalTime();
                }
                else
                {
                    // if there is no value for that date we simply are not able to check it.
                    return null;
                }
            }
        }

        [BsonIgnoreIfNull]
        public string HwPorts { get; set; }

        [BsonIgnoreIfNull]
        public string Firmware { get; set; }

        [BsonIgnoreIfNull]
        public string GsmFirmware { get; set; }

        [BsonIgnoreIfNull]
        public float? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public float? Longitude { get; set; }

        [BsonIgnoreIfNull]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Converted through DateTimeUtil to the South America standard time zone for display.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime { get { return this.DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }

        /// <summary>
        /// Recomputed from DateTimeUtil.UtcNow on every read; a DateTime later than now gives a
        /// negative span.
        /// </summary>
        [BsonIgnore]
        public TimeSpan TimeElapsed
        {
            get
            {
                return DateTimeUtil.UtcNow.Subtract(this.DateTime);
            }
        }

        /// <summary>
        /// Picks the largest non-zero unit: 1 day 3 hours gives "mais de 1 dias", 2 hours 5 minutes
        /// gives "mais de 2 horas", and 5 minutes 30 seconds gives "mais de 5 minutos". A negative
        /// span matches no branch and yields an empty string.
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
                else if(TimeElapsed.Seconds > 0)
                {
                    return TimeElapsed.Seconds.ToString() + " segundos ";
                }

                return formattedTimeElapsed;
            }
        }

        [BsonIgnoreIfNull]
        public EnumNetwork? Network { get; set; }
        /// <summary>
        /// Network is nullable, and ToString on a null nullable returns an empty string rather than
        /// throwing.
        /// </summary>
        [BsonIgnore]
        public string NetworkName { get { return this.Network.ToString(); } }

        [BsonIgnoreIfNull]
        public short? NetworkStrength { get; set; }
    }
}
