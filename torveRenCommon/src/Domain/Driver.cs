/*
 * A driver record persisted in MongoDB that holds identity, identification, document expirations,
 * cost rates and status history. Many BsonIgnore properties are computed on each read rather than
 * stored. Stored UTC times are turned into local values through ToLocal. Expiry checks compare
 * against DateTimeUtil.UtcNow, and the color properties sort that time into yellow, orange and red
 * windows around an expiry date. ObjectId fields use ObjectIdConverter for JSON. Cost rates are
 * kept as integer hundredths and formatted as pt-BR currency.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Globalization;
using System.ComponentModel;
using Newtonsoft.Json;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Common.NewtonsoftConverter;
using static _torveRen.Common.Enumerator.EnumExtention;

namespace _torveRen.Common.Domain
{
    public class Driver
    {
        /// <summary>
        /// This is the primary key. ObjectIdConverter handles its JSON form, as it does for the
        /// other ObjectId fields here.
        /// </summary>
        [BsonId][JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }
      
        [BsonIgnoreIfNull][JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; }

        [BsonIgnoreIfNull][JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? UpdaterId { get; set; }

        [BsonIgnoreIfNull][JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? SubUserId { get; set; }

        [BsonIgnoreIfNull][JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_Branch { get; set; }

        [BsonIgnoreIfNull]
        public int Code { get; set; }

        /// <summary>
        /// BranchName and GroupName are ignored by the BSON mapping, so they are never stored and
        /// stay null unless they are assigned in memory.
        /// </summary>
        [BsonIgnore]
        public string BranchName { get; set; }

        [BsonIgnore]
        public string GroupName { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public string Document { get; set; }
        
        [BsonIgnoreIfNull]
        public string Enrolment { get; set; }
        
        [BsonIgnoreIfNull]
        public string PIS { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? DateOfBirth { get; set; }

        [BsonIgnoreIfNull]
        public string Email { get; set; }

        [BsonIgnoreIfNull]
        public string Description { get; set; }

        [BsonIgnoreIfNull]
        public string Role { get; set; }

        [BsonIgnoreIfNull]
        public string DocumentIdType { get; set; }

        [BsonIgnoreIfNull]
        public string DocumentId { get; set; }
        
        /// <summary>
        /// This stored flag defaults to false. The computed HasExpired below reads only
        /// DocumentIdExpiration and never reads this value.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool DocumentExpired { get; set; } = false;

        /// <summary>
        /// This field and the other BsonIgnore string dates exist only as in-memory text and are
        /// never written to or read from the database.
        /// </summary>
        [BsonIgnore]
        public string DateExpirationOfDocument { get; set; }

        /// <summary>
        /// The Utc kind option makes values read back from BSON come out as UTC, and the expiry
        /// checks below compare them with DateTimeUtil.UtcNow.
        /// </summary>
        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DocumentIdExpiration { get; set; }

        [BsonIgnore]
        public string DateFirstOfDocument { get; set; }
        
        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DateFirstCNH { get; set; }
        
        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ToxicologicalExamExpiration { get; set; }

        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DefensiveDirectionCourseExpiration { get; set; }
   
        [BsonIgnore]
        public string DateDefensiveDirectionCourseExpiration { get; set; }

        [BsonIgnore]
        public string DateToxicologicalExamExpiration { get; set; }
        
        [BsonIgnoreIfNull]
        public Boolean HasIdentification { get; set; }

        [BsonIgnoreIfNull]
        public int IdentificationType { get; set; }

        [BsonIgnoreIfNull]
        public string iButton { get; set; }

        [BsonIgnoreIfNull]
        public string iButtonHex { get; set; }

        [BsonIgnoreIfNull]
        public string WiegandiButton { get; set; }

        [BsonIgnoreIfNull]
        public Boolean IsInactive { get; set; }

        /// <summary>
        /// It is marked Obsolete but is still mapped, so it is stored and loaded like any other
        /// property.
        /// </summary>
        [BsonIgnoreIfNull][Obsolete]
        public Boolean AlwaysExtraFifityPercent { get; set; }

        [BsonIgnoreIfNull]
        public string Telephone { get; set; }
        
        [BsonIgnoreIfNull] 
        public string TelephoneHome { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }
        
        [BsonIgnoreIfNull]
        public List<DriverLogin> Logins { get; set; }

        [BsonIgnoreIfNull]
        public List<DriverJourneyType> Journey { get; set; }

        [Obsolete]
        [BsonIgnoreIfNull]
        public DriverBankOfHour BankOfHour { get; set; }

        /// <summary>
        /// This is the list counterpart of the obsolete single BankOfHour; both are mapped and
        /// written while non-null.
        /// </summary>
        [BsonIgnoreIfNull] 
        public List<DriverBankOfHour>? BankOfHourNew { get; set; }

        /// <summary> DriverApp Firebase Cloud Messaging Token </summary>
        [BsonIgnoreIfNull]
        [Description("DriverApp Firebase Cloud Messaging Token")]
        public string? FcmToken { get; set; }

        [BsonIgnoreIfNull]
        public string? RefreshToken { get; set; }

        [BsonIgnoreIfNull]
        public List<DriverHistory>? History { get; set; }

        [BsonIgnoreIfNull]
        public List<DriverStatusByDate>? StatusByDate { get; set; }

        /// <summary>
        /// Picks the most recent status entry on every read and never stores it. Callers always
        /// receive a non-null object.
        /// </summary>
        [BsonIgnore]
        public DriverStatusByDate CurrentStatus
        {
            get
            {
                // A list holding only nulls is caught here, and null entries are skipped
                // before the ordering below reads StatusCreationTime.
                if (StatusByDate == null || StatusByDate.All(x => x == null))
                {
                    // An empty default stands in when there is no usable history.
                    return new DriverStatusByDate();
                }
                // The newest StatusCreationTime wins, and entries with no time sort as
                // DateTime.MinValue, so they lose to any dated entry. OrderByDescending is stable,
                // so among equal times the earliest entry in the list is chosen.
                return StatusByDate.Where(x => x != null).OrderByDescending(x => x.StatusCreationTime ?? DateTime.MinValue).FirstOrDefault() ?? new DriverStatusByDate();
            }
        }

        /// <summary> Offset do fuso horário das transgressões apuradas para o motorista </summary>
        [BsonIgnoreIfNull]
        public int? DriverTimeZone { get; set; }
        
        [BsonIgnoreIfNull]
        public string? CostCenter { get; set; }
        
        /// <summary>
        /// Subtraction binds tighter than ??, so this evaluates to DriverTimeZone + 3, or 0 when
        /// DriverTimeZone is null. For example, an offset of -5 gives -2 and an offset of -3 gives
        /// 0.
        /// </summary>
        [BsonIgnore]
        public int DiffTimeZone => DriverTimeZone - -3 ?? 0;

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ManagementId { get; set; }

        [BsonIgnoreIfNull]
        public string ManagementName { get; set; }

        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastMetricTime { get; set; }

        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastIdentificationTime { get; set; }

        [BsonIgnoreIfNull] 
        public string? Password { get; set; }
        
        [BsonIgnoreIfNull]
        public bool EnableDriverApp { get; set; }
        
        /// <summary>
        /// True only when the driver app is enabled and the identification type is anything other
        /// than the RFID value. A driver with the app disabled is never manual.
        /// </summary>
        [BsonIgnore]
        public bool IsManualDriverJourney => 
            EnableDriverApp && (IdentificationType != EnumDriverIdentificationType.RFID.ToInt());
        
        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? iButtonUpdateTime { get; set; }

        /// <summary>
        /// The Local* properties below call ToLocal on every read, and for optional dates they
        /// propagate null.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal();

        [BsonIgnore]
        public DateTime? LocalLastMetricTime => LastMetricTime?.ToLocal();

        [BsonIgnore]
        public DateTime? LocalLastIdentificationTime => LastIdentificationTime?.ToLocal();
        
        [BsonIgnore]
        public DateTime? LocalDefensiveDirectionCourseExpiration => DefensiveDirectionCourseExpiration?.ToLocal();

        [BsonIgnore]
        public DateTime? LocalDocumentIdExpiration => DocumentIdExpiration?.ToLocal();
        
        [BsonIgnore]
        public DateTime? LocalDateFirsCNH => DateFirstCNH?.ToLocal();

        [BsonIgnore][Obsolete]
        public DateTime? LocaliButtonUpdateTime => iButtonUpdateTime?.ToLocal();
        
        [BsonIgnore]
        public bool DoUpdate { get; set; }

        /// <summary>
        /// False when no expiration is set. True once the expiration is strictly earlier than the
        /// current UTC time.
        /// </summary>
        [BsonIgnore]
        public bool HasExpired
        {
            get
            {
                if (DocumentIdExpiration == null)
                    return false;
                return DocumentIdExpiration.Value < DateTimeUtil.UtcNow;
            }
        }
        
        /// <summary>
        /// True when DateFirstCNH exists and lies strictly in the past. A future or missing date
        /// gives false.
        /// </summary>
        [BsonIgnore]
        public bool HasDateCNH
        {
            get
            {
                if (DateFirstCNH == null)
                    return false;
                return DateFirstCNH.Value < DateTimeUtil.UtcNow;
            }
        }

        [BsonIgnoreIfNull]
        public List<string> DriverDevices { get; set; } //vinculo com os dispositivos que o driver estava vinculado

        /// <summary>
        /// Sorts the current time against the document expiry D into one of four results. Yellow
        /// covers the 30 days before D, orange runs from D until 30 days after, red applies once
        /// more than 30 days have passed, and anything earlier than the yellow window gives an
        /// empty string. For example, D-10 gives yellow, D+5 orange, D+31 red and D-40 empty.
        /// </summary>
        [BsonIgnore]
        public string ExpiredColor
        {
            get
            {
                // A default DateTime is treated like a missing date, so an unset value yields no
                // color instead of falling into the red branch.
                if (DocumentIdExpiration == null || DocumentIdExpiration == default(DateTime))
                    return "";

                var yellowInit = DocumentIdExpiration.Value.AddDays(-30);
                var redInit = DocumentIdExpiration.Value.AddDays(30);
                var utcNow = DateTimeUtil.UtcNow;

                if (utcNow >= yellowInit && utcNow < DocumentIdExpiration.Value)
                    return "yellow";

                if (utcNow >= DocumentIdExpiration.Value && utcNow < redInit)
                    return "orange";

                if (utcNow > redInit)
                    return "red";

                return "";
            }
        }
        
        [BsonIgnore]
        public bool DefensiveDirectionCourseExpired
        {
            get
            {
                if (DefensiveDirectionCourseExpiration == null)
                    return false;
                return DefensiveDirectionCourseExpiration.Value < DateTimeUtil.UtcNow;
            }
        }

        /// <summary>
        /// Applies the same 30-day yellow, orange and red windows as ExpiredColor around the course
        /// expiration. Only a null date returns empty up front.
        /// </summary>
        [BsonIgnore]
        public string DefensiveDirectionCourseExpiredColor
        {
            get
            {
                if (DefensiveDirectionCourseExpiration == null)
                    return "";

                var yellowInit = DefensiveDirectionCourseExpiration.Value.AddDays(-30);
                var redInit = DefensiveDirectionCourseExpiration.Value.AddDays(30);
                var utcNow = DateTimeUtil.UtcNow;

                if (utcNow >= yellowInit && utcNow < DefensiveDirectionCourseExpiration.Value)
                    return "yellow";

                if (utcNow >= DefensiveDirectionCourseExpiration.Value && utcNow < redInit)
                    return "orange";

                if (utcNow > redInit)
                    return "red";

                return "";
            }
        }

        /// <summary>
        /// Builds an HTML anchor whose text and title are the name plus any phones, joined by " - "
        /// and " / ". For name N with only Telephone T, the text is "N - T". The text is
        /// HTML-encoded, and ID goes into the onclick path as its string form.
        /// </summary>
        [BsonIgnore]
        public string Link
        {
            get
            {
                string link = Name;

                if (!string.IsNullOrEmpty(Telephone) && !string.IsNullOrEmpty(TelephoneHome))
                {
                    link = link + " - " + Telephone + " / " + TelephoneHome;
                }
                else if (!string.IsNullOrEmpty(Telephone))
                {
                    link = link + " - " + Telephone;
                }
                else if (!string.IsNullOrEmpty(TelephoneHome))
                {
                    link = link + " - " + TelephoneHome;
                }

                // Doubled braces are escapes in string.Format and produce the literal braces of
                // the facebox option object.
                return string.Format("<a href=\"#\" title=\"{0}\" onclick=\"$.facebox({{ajax:'/tracking/driver/edit/{1}'}})\">{0}</a>", System.Net.WebUtility.HtmlEncode(link), ID);
            }
        }

        [BsonIgnoreIfNull]
        public int? ValueHourlyChargeCost { get; set; }
        /// <summary>
        /// Costs are stored as integer hundredths and divided as a decimal, so 12345 formats as
        /// 123,45 with the pt-BR currency symbol. A null cost yields null rather than a zero
        /// amount.
        /// </summary>
        [BsonIgnore]
        public string ValueHourlyChargeCostFormatted => ValueHourlyChargeCost == null ? null : (ValueHourlyChargeCost.Value / 100M).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonIgnoreIfNull]
        public int? ValueHourlySalaryCost { get; set; }
        [BsonIgnore]
        public string ValueHourlySalaryCostFormatted => ValueHourlySalaryCost == null ? null : (ValueHourlySalaryCost.Value / 100M).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        /// <summary>
        /// The daily costs follow the same hundredths and pt-BR formatting rule as the hourly ones.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? ValueSimpleDailyCost { get; set; }
        [BsonIgnore]
        public string? ValueSimpleDailyCostFormatted => ValueSimpleDailyCost == null ? null : (ValueSimpleDailyCost.Value / 100M).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonIgnoreIfNull]
        public int? ValueCompositeDailyCost { get; set; }
        [BsonIgnore]
        public string? ValueCompositeDailyCostFormatted => ValueCompositeDailyCost == null ? null : (ValueCompositeDailyCost.Value / 100M).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
    }
}
