/*
 * MongoDB record of a report requested on demand: the requesting user, the users, devices and
 * drivers in scope, the report period, the recipient e-mails and the processing state.
 * ProcessStartDate, ProcessEndDate, IsProcessed, ProcessedPercentage and DownloadLink track a run,
 * and TimeTaken is derived from the two process dates. Stored times are UTC, with unpersisted
 * Local views converted for E_SOUTH_AMERICA_STANDARD_TIME.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class ReportOnDemand
    {
        
        [BsonId]
        public ObjectId Id { get; set; }
        
        [BsonRequired]
        public ObjectId UserId { get; set; }
        
        [BsonRequired]
        [Description("Users key=Id value=Name")]
        public Dictionary<string, string> Users { get; set; }
        

        /// <summary>
        /// Uses only the dictionary values (names), sorted, ignoring the id keys:
        /// {"2":"Beta","1":"Alpha"} gives "Alpha, Beta". A null dictionary gives an empty string.
        /// </summary>
        [BsonIgnore]
        public string UsersFormatted => Users is null ?
            string.Empty :
            string.Join(", ", Users.Select(x => x.Value).OrderBy(x => x));

        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationDateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationDateTime => CreationDateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);


        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PeriodStartDate { get; set; }

        [BsonIgnore]
        public DateTime LocalPeriodStartDate => PeriodStartDate.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PeriodEndDate { get; set; }

        [BsonIgnore]
        public DateTime LocalPeriodEndDate => PeriodEndDate.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);


        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ProcessStartDate { get; set; }

        [BsonIgnore]
        public DateTime? LocalProcessStartDate => ProcessStartDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ProcessEndDate { get; set; }

        [BsonIgnore]
        public DateTime? LocalProcessEndDate => ProcessEndDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Returns a zero span while ProcessEndDate is null. Once an end is set, ProcessStartDate
        /// must have a value too, or .Value throws InvalidOperationException. A start at 10:00 and
        /// an end at 10:05 give five minutes.
        /// </summary>
        [BsonIgnore]
        public TimeSpan TimeTaken => ProcessEndDate?
            .Subtract(ProcessStartDate!.Value) ?? new TimeSpan(0);

        /// <summary>
        /// IsProcessed and IsBulky are public fields rather than properties; the MongoDB driver
        /// maps public fields as well, so they are persisted.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsProcessed;
        
        [BsonIgnoreIfNull]
        public bool IsBulky;

        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumReportType Type { get; set; }

        /// <summary>
        /// Maps the five listed report types to Portuguese labels; any other type returns null.
        /// </summary>
        [BsonIgnore]
        public string TypeFormatted
        {
            get
            {
                switch (Type)
                {
                    case EnumReportType.DETAIL_HISTORY:
                        return "Histórico detalhado por veículos";
                    case EnumReportType.DETAIL_HISTORY_KML:
                        return "Histórico detalhado por veículos (KML)";
                    case EnumReportType.DIRECTION:
                        return "Direção por veículos";
                    case EnumReportType.DEVICE_UTILIZATION:
                        return "Diário de bordo";
                    case EnumReportType.DEVICE_UTILIZATION_HISTORY:
                        return "Histórico de utilização por veículos";
                    default:
                        return null;
                }
            }
        }

        [BsonIgnoreIfNull]
        public List<string> Devices { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Drivers { get; set; }

        /// <summary>
        /// DevicesNames and DriversNames are neither stored nor computed here, so they stay null
        /// until a caller sets them.
        /// </summary>
        [BsonIgnore]
        public string DevicesNames { get; set; }

        [BsonIgnore]
        public string DriversNames { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Emails { get; set; }

        /// <summary>
        /// Joins recipients with ";", giving an empty string when Emails is null.
        /// </summary>
        [BsonIgnore]
        public string EmailsFormatted => string.Join(";", Emails ?? new List<string>());

        [BsonIgnoreIfNull]
        public string DownloadLink;

        /// <summary>
        /// True only when Emails is non-null and holds at least one address.
        /// </summary>
        [BsonIgnore]
        public bool HasDynamicEmail => Emails?.Any() ?? false;

        /// <summary>
        /// Has no Bson attribute, so it is mapped by default under its own name.
        /// </summary>
        public double ProcessedPercentage { get; set; }

    }
}
