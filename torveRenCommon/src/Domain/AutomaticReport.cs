/*
 * Describes a stored automatic report setting for MongoDB: which users it covers, which report
 * types and periodicities apply, optional event and speed filters, recipient emails, devices and
 * UTC timestamps. Properties marked BsonIgnore are never persisted. They either build display
 * text, by mapping values to labels and sorting them alphabetically, or convert the stored UTC
 * times to local time through ToLocal.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class AutomaticReport
    {
        #region Properties

        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public ObjectId UpdaterId { get; set; }

        [BsonRequired]
        public string UpdaterName { get; set; }

        /// <summary>
        /// key : id do usuário
        /// value: Nome concatenado com o login. Usado para exibição no front
        /// </summary>
        [BsonRequired]
        [Description("Users key=Id value=Name")]
        public Dictionary<string, string> Users { get; set; }

        /// <summary>
        /// Joins only the display values, not the user ids, sorted alphabetically; for example
        /// {"b1":"Zoe","a2":"Ana"} gives "Ana, Zoe".
        /// </summary>
        [BsonIgnore]
        public string UsersFormatted => string.Join(", ", Users.Select(x => x.Value).OrderBy(x => x));

        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public List<EnumReportType> Type { get; set; }

        [BsonIgnore]
        public string TypeFormatted
        {
            get
            {
                List<string> formatedTypeList = new List<string>();
                foreach (EnumReportType enumOption in Type)
                {
                    // Labels come from each enum member's description via GetDescription, and the
                    // sort below orders them by label text rather than by list or enum order.
                    formatedTypeList.Add(enumOption.GetDescription());
                }

                return string.Join(", ", formatedTypeList.OrderBy(x => x));
            }
        }

        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public List<EnumReportPeriodicity> Periodicity { get; set; }

        [BsonIgnore]
        public string PeriodicityFormatted
        {
            get
            {
                List<string> formatedPeriodicityList = new List<string>();
                foreach (EnumReportPeriodicity enumOption in Periodicity)
                {
                    // Each periodicity maps to a fixed Portuguese label; any member other than
                    // DAILY, MONTHLY or WEEKLY reaches the default branch and throws, so a new
                    // enum member needs its own case here.
                    switch (enumOption)
                    {
                        case EnumReportPeriodicity.DAILY:
                            formatedPeriodicityList.Add("Diário");
                            break;
                        case EnumReportPeriodicity.MONTHLY:
                            formatedPeriodicityList.Add("Mensal");
                            break;
                        case EnumReportPeriodicity.WEEKLY:
                            formatedPeriodicityList.Add("Semanal");
                            break;
                        default:
                            throw new Exception($"EnumReportPeriodicity.{enumOption} not found!");
                    }
                }

                // Sorting is by label, so [DAILY, WEEKLY, MONTHLY] yields "Diário, Mensal,
                // Semanal".
                return string.Join(", ", formatedPeriodicityList.OrderBy(x => x));
            }
        }

        [BsonIgnoreIfNull]
        public List<EnumEventLogType> Events { get; set; }

        [BsonIgnoreIfNull]
        public string Observation { get; set; }

        [BsonIgnoreIfNull]
        public bool? OnlySpeedExceeded { get; set; }

        [BsonIgnoreIfNull]
        public string EmailBody { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Emails { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Devices { get; set; }

        /// <summary>
        /// Not stored, so it stays null after loading unless other code fills it.
        /// </summary>
        [BsonIgnore]
        public string DevicesNames { get; set; }

        /// <summary>
        /// A null Emails list yields an empty string instead of throwing; entries are separated by
        /// semicolons.
        /// </summary>
        [BsonIgnore]
        public string EmailsInString => string.Join(";", Emails ?? new List<string>());

        /// <summary>
        /// True only when Emails is non-null and has at least one entry; for a missing list the
        /// null-conditional gives null, which does not equal true.
        /// </summary>
        [BsonIgnore]
        public bool HasDynamicEmail => Emails?.Any() == true;

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonIgnoreIfNull]
        public DateTime? LastSentTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalLastSentTime
        {
            get
            {
                DateTime? dt = LastSentTime;
                // A null LastSentTime stays null; otherwise the UTC value is converted with
                // ToLocal.
                return dt == null ? dt : dt.GetValueOrDefault().ToLocal();
            }
        }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime UpdateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalUpdateTime => UpdateTime.ToLocal();

        #endregion
    }
}
