/*
 * Receives one row per driver from a MongoDB aggregation and exposes it as text. The numeric
 * totals are read from the named BSON elements as minutes and are kept out of JSON by JsonIgnore.
 * Each matching Formatted property, marked BsonIgnore, converts its total with
 * TimeSpan.FromMinutes and DateTimeUtil.GetFormattedTimeSpan. Properties marked BsonIgnore, such
 * as DriverName, BalanceBankOfHours and TotalTrips, are not read from the document and have to be
 * filled in after deserialization.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.Device
{
    /// <summary>
    /// Classe que recebe o resultado da query como utilizado usado para jogar dentro do modelo utilizado
    /// </summary>
    public class DriverJourneySummaryData
    {
        /// <summary>
        /// The aggregation's _id is the driver's ObjectId, which is how a row is matched to its
        /// driver.
        /// </summary>
        [BsonElement("_id")]
        public ObjectId DriverId { get; set; }
        [BsonIgnore]
        public string DriverName { get; set; }
        [BsonElement("TotalJourney")]
        [JsonIgnore]
        public double NormalHour { get; set; }
        [BsonIgnore]
        public string NormalHourFormatted
        {
            get
            {
                // Zero and negative totals both give an empty string; a total of 90 is formatted
                // as a TimeSpan of 1 hour 30 minutes.
                if (NormalHour <= 0)
                    return string.Empty;

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(NormalHour));
            }
        }
        [BsonElement("TotalExtraThirty")]
        [JsonIgnore]
        public double ExtraHourThirty { get; set; }
        [BsonIgnore]
        public string ExtraHourThirtyFormatted
        {
            get
            {
                if (ExtraHourThirty <= 0)
                    return string.Empty;

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(ExtraHourThirty));
            }
        }
        [BsonElement("TotalExtraFifty")]
        [JsonIgnore]
        public double ExtraHourFifty { get; set; }
        [BsonIgnore]
        public string ExtraHourFiftyFormatted
        {
            get
            {
                if (ExtraHourFifty <= 0)
                    return string.Empty;

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(ExtraHourFifty));
            }
        }
        [BsonElement("TotalExtraHundred")]
        [JsonIgnore]
        public double ExtraHourHundred { get; set; }
        [BsonIgnore]
        public string ExtraHourHundredFormatted
        {
            get
            {
                if (ExtraHourHundred <= 0)
                    return string.Empty;

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(ExtraHourHundred));
            }
        }
        /// <summary>
        /// RestHour is filled from the TotalMeal element, not from a separate rest total.
        /// </summary>
        [BsonElement("TotalMeal")]
        [JsonIgnore]
        public double RestHour { get; set; }

        [BsonIgnore]
        public string RestHourFormatted
        {
            get
            {
                if (RestHour <= 0)
                    return string.Empty;

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(RestHour));
            }
        }

        /// <summary>
        /// Like the other totals, this is a count of minutes that FromMinutes turns into a TimeSpan
        /// only for display.
        /// </summary>
        [BsonElement("TotalNightTrip")]
        [JsonIgnore]
        public double NightTrip { get; set; }

        [BsonIgnore]
        public string NightTripFormatted
        {
            get
            {
                if (NightTrip <= 0)
                    return string.Empty;

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(NightTrip));
            }
        }
        [BsonElement("TotalOvernight")]
        [JsonIgnore]
        public double Overnight { get; set; }

        [BsonIgnore]
        public string OvernightFormatted
        {
            get
            {
                if (Overnight <= 0)
                    return string.Empty;

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(Overnight));
            }
        }

        [BsonElement("TotalBankOfHours")]
        [JsonIgnore]
        public double TotalBankOfHours { get; set; }

        /// <summary>
        /// With BsonIgnoreIfNull, a null value is left out when this class is serialized to BSON,
        /// and JsonIgnore keeps it out of JSON output.
        /// </summary>
        [BsonElement("WorkedDays")]
        [JsonIgnore]
        [BsonIgnoreIfNull]
        public int? WorkedDays { get; set; }

        [BsonIgnore]
        public string TotalBankOfHoursFormatted
        {
            get
            {
                // A negative bank balance is shown as empty, the same as zero.
                if (TotalBankOfHours <= 0)
                {
                    return string.Empty;
                }

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(TotalBankOfHours));
            }
        }

        [BsonElement("TotalCompensationHours")]
        [JsonIgnore]
        public double TotalCompensationHours { get; set; }

        [BsonIgnore]
        public string TotalCompensationHoursFormatted
        {
            get
            {
                if (TotalCompensationHours <= 0)
                {
                    return string.Empty;
                }

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(TotalCompensationHours));
            }
        }

        /// <summary>
        /// MaxDate carries no JsonIgnore, so it appears in both BSON and JSON.
        /// </summary>
        [BsonElement("MaxDate")]
        public DateTime MaxDate { get; set; }

        /// <summary>
        /// Being BsonIgnore, this stays zero unless the caller sets it, and only its Formatted text
        /// reaches JSON.
        /// </summary>
        [BsonIgnore]
        [JsonIgnore]
        public double BalanceBankOfHours { get; set; }
        [BsonIgnore]
        public string BalanceBankOfHoursFormatted
        {
            get
            {
                if (BalanceBankOfHours <= 0)
                {
                    return string.Empty;
                }

                return Common.Utilities.DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(BalanceBankOfHours));
            }
        }

        /// <summary>
        /// Not read from BSON and not JsonIgnore, so the value set by the caller is serialized to
        /// JSON as is.
        /// </summary>
        [BsonIgnore]
        public int TotalTrips { get; set; }
    }
}
