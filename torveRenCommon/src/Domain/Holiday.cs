/*
 * Describes a holiday that is either fixed or belongs to one user, with its date stored in UTC and
 * two derived, unstored views for local display.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class Holiday
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }
        [BsonIgnore]
        public string ID_String { get { return this.ID.ToString(); } }
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; } //Vazio indica que é feriado fixo
        /// <summary>
        /// True exactly when ID_User equals ObjectId.Empty; any other id makes the holiday that
        /// user's own.
        /// </summary>
        [BsonIgnore]
        public bool IsFixed { get { return this.ID_User == ObjectId.Empty; } }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public string Description { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime Date { get; set; }
        [BsonIgnoreIfNull]
        public bool OptionalHoliday { get; set; }
        [BsonIgnore]
        public DateTime LocalDate { get { return DateTimeUtil.ToLocal(this.Date, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        /// <summary>
        /// Formats the locally converted date, not the stored UTC Date, as day/month/four-digit
        /// year.
        /// </summary>
        [BsonIgnore]
        public string DateFormatted { get { return this.LocalDate.ToString("dd/MM/yyyy"); } }
    }
}
