/*
 * A plan tying a user, creator and device to a monthly value, contract, type, status and validity,
 * stored as a MongoDB document. Money is held as an integer number of cents and shown as Brazilian
 * reais. Stored dates are converted to the E_SOUTH_AMERICA_STANDARD_TIME zone for the Local*
 * views. The end date and expiry come from StartedIn plus Validity months, falling back to the
 * month count of the obsolete Plan field. Many BsonIgnore properties only carry data for display
 * or processing, and the Obsolete region keeps older fields mapped to the document.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.Data;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class UserPlan
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId ID { get; set; }
        [BsonIgnore]
        [Obsolete]
        public string ID_String => ID.ToString();
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId ID_User { get; set; }
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId ID_Creator { get; set; }
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonRepresentation(BsonType.ObjectId)]
        public ObjectId ID_Device { get; set; }
        /// <summary>
        /// Optional link to another plan, stored as an ObjectId and omitted when null.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.ObjectId)]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ReferencedPlanId { get; set; }
        [BsonIgnoreIfNull]
        [Description("Last devices that used the plan")]
        public System.Collections.Generic.List<string> LastDevicesId { get; set; }
        [BsonIgnoreIfNull]        
        public UserPlanContract Contract { get; set; }
        [BsonIgnoreIfNull]
        public bool IsRenew { get; set; }
        [BsonIgnoreIfNull]
        public DateTime StartedIn { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] 
        public DateTime? CancelledIn { get; set; }
        /// <summary>
        /// LocalCancelledIn is null while the plan is not cancelled. Otherwise it is CancelledIn
        /// converted to the local zone.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCancelledIn =>
            this.CancelledIn == null ? (DateTime?) null : DateTimeUtil.ToLocal(this.CancelledIn.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnoreIfNull]
        public DateTime LastCheck { get; set; }
        [BsonIgnoreIfNull]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Monthly value in cents. ValueFormatted divides it by 100 and formats it with the pt-BR
        /// currency format, so 12990 becomes "R$ 129,90".
        /// </summary>
        [Description("Value Monthly")]
        public int Value { get; set; }
        [BsonIgnoreIfNull]
        public double? AdjustmentPercentage { get; set; }
        [BsonIgnoreIfNull]
        public int? Validity { get; set; }
        [BsonIgnore]
        public string ValueFormatted => ((decimal)this.Value / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumUserPlanType Type { get; set; }
        /// <summary>
        /// TypeName and StatusName take their display text from each enum value's GetDescription.
        /// </summary>
        [BsonIgnore]
        public string TypeName => this.Type.GetDescription();
        [BsonIgnoreIfNull]               
        [BsonRepresentation(BsonType.Int32)]
        public EnumPlanStatus Status { get; set; }
        [BsonIgnore]        
        public string StatusName => this.Status.GetDescription();       
        [BsonIgnore]
        public DateTime LocalStartedIn => DateTimeUtil.ToLocal(this.StartedIn, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public DateTime LocalLastCheck => DateTimeUtil.ToLocal(this.LastCheck, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);        
        /// <summary>
        /// Adds Validity months to the local start date. When Validity is null, the month count
        /// mapped from Plan is used, and when that is also null the fallback is 0, so the finish
        /// date equals the start. For example, a start of 10 March with Validity null and Plan
        /// PLAN2 gives 24 months, ending 10 March two years later.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalFinishIn => this.LocalStartedIn.AddMonths(this.Validity ?? this.Months.GetValueOrDefault());
        /// <summary>
        /// Compares date parts only, so a plan whose finish date is today counts as expired only
        /// from the next day on DateTimeUtil.Now.
        /// </summary>
        [BsonIgnore]
        public bool HasExpired => this.LocalFinishIn.Date < DateTimeUtil.Now.Date;
        [BsonIgnore]
        public string NameFormatted { get; set; }
        [BsonIgnore]
        public bool HasMonitoring { get; set; }
        [BsonIgnore]
        public string BranchName { get; set; }
        [BsonIgnore]
        public bool MergedUser { get; set; }
        [BsonIgnore]
        public bool HasDevice { get; set; }
        [BsonIgnore]
        public Device Device { get; set; }
        [BsonIgnoreIfNull]
        public string UpdateUserId { get; set; }
        [BsonIgnoreIfNull]
        public string UpdateUserName { get; set; }
        [BsonIgnoreIfNull]
        public string LastServiceOrderDeviceName { get; set; }
        [BsonIgnoreIfNull]
        public DateTime? LastServiceOrderEndDate { get; set; }
        [BsonIgnoreIfNull]
        public int? LastServiceOrderNumber { get; set; }
        [BsonIgnoreIfNull]
        public EnumServiceOrderStatus? LastServiceOrderStatus { get; set; }
        /// <summary>
        /// Returns an empty string, not null, when there is no last service order status.
        /// </summary>
        [BsonIgnoreIfNull]
        public string LastServiceOrderStatusDescription => this.LastServiceOrderStatus.HasValue ? this.LastServiceOrderStatus.Value.GetDescription() : string.Empty;

        #region Obsolete

        /// <summary>
        /// A stored or assigned 0 reads back as the integer value of EnumManufacturer.QUANTA. Any
        /// other value is returned unchanged.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public int Manufacturer
        {
            get
            {
                return this.manufacturer == 0 ? EnumManufacturer.QUANTA.ToInt() : this.manufacturer;
            }
            set
            {
                this.manufacturer = value;
            }
        }
        private int manufacturer;

        [BsonRequired]
        [Obsolete]
        public int ID_Product { get; set; }
        [BsonIgnoreIfNull]
        [Obsolete]
        public bool DoNotRenew { get; set; }
        [BsonIgnoreIfNull]
        [Obsolete]
        public string ContractNumber { get; set; }
        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("Value Monthly for Nfe")]
        public int ValueNfe{get; set;}
        /// <summary>
        /// Uses ValueNfe when it is positive and falls back to Value otherwise, both in cents. For
        /// example, ValueNfe 0 and Value 5000 give "R$ 50,00".
        /// </summary>
        [BsonIgnore]
        [Obsolete]
        public string ValueNfeFormatted => ((decimal) (this.ValueNfe > 0 ? this.ValueNfe : this.Value) / new decimal(100)).ToString("C",
            CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        [Obsolete]
        public EnumPlan? Plan { get; set; }
        /// <summary>
        /// Maps the obsolete Plan to a month count. PLAN4 is 18 and PLAN5 is 1, so the order does
        /// not follow the enum order. A null Plan, or any member not listed, returns null.
        /// </summary>
        [BsonIgnore]
        [Obsolete]
        public int? Months
        {
            get
            {
                switch (this.Plan)
                {
                    case EnumPlan.PLAN1: return 12;
                    case EnumPlan.PLAN2: return 24;
                    case EnumPlan.PLAN3: return 36;
                    case EnumPlan.PLAN4: return 18;
                    case EnumPlan.PLAN5: return 1;
                    case EnumPlan.PLAN6: return 48;

                    default: return null;
                }
            }
        }
        [BsonIgnoreIfNull]
        [Obsolete]
        public DateTime LastPayment { get; set; }
        [BsonIgnoreIfNull]
        [Obsolete]
        public System.Collections.Generic.List<UserPlanHistory> History { get; set; }
        #endregion
    }
}
