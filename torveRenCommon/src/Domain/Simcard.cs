/*
 * Describes a SIM card as a MongoDB document and derives display values from it. Stored fields
 * hold the card's company and status, its ICCID, links to a device and a user, copies of device
 * and user details, usage text and a set of UTC timestamps, and most optional ones are dropped
 * from the document when null. Every derived property is marked BsonIgnore, so it is computed on
 * each read and never persisted. InStock, the two restriction flags, ActivationTime and
 * LastAccessTime together drive HasRestriction, HasLastAccessProblem, the "*" markers and
 * StatusColor.
 */
using System;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class Simcard
    {
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Stored as the enum name string instead of a number and left out of JSON output, as
        /// Status is too.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        [JsonIgnore]
        public EnumSimcardCompany Company { get; set; }

        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        [JsonIgnore]
        public EnumSimcardStatus Status { get; set; }

        [BsonRequired]
        public string Iccid { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? DeviceId { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? UserId { get; set; }

        [BsonIgnoreIfNull]
        public string Imsi { get; set; }

        [BsonIgnoreIfNull]
        public string Msisdn { get; set; }        
        
        [BsonIgnoreIfNull]
        public int? LastChargingAmount { get; set; }       
        
        [BsonIgnoreIfNull]
        public double? LastConsumption { get; set; }

        /// <summary>
        /// Like every timestamp below, this is read back from MongoDB as a UTC DateTime.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ActivationTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? AskedCancelledTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CancelledTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastAccessTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastChargingTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? UpdateTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? SuspensionTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StockTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? NextSuspensionTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartSuspensionTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? EndSuspensionTime { get; set; }

        [BsonIgnoreIfNull]
        public string Usage { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceSerialNumber { get; set; }

        [BsonIgnoreIfNull]
        public string DevicePlan { get; set; }

        [BsonIgnoreIfNull]
        public double DevicePrice { get; set; }

        [BsonIgnoreIfNull]
        public string UserName { get; set; }

        [BsonIgnoreIfNull]
        public bool DeviceHasRestriction { get; set; }
        
        [BsonIgnoreIfNull]
        public bool DeviceHasCan { get; set; }

        [BsonIgnoreIfNull]
        public bool UserHasRestriction { get; set; }

        [BsonIgnoreIfNull]
        public string UserCompanyId { get; set; }

        [BsonIgnoreIfNull]
        public bool InStock { get; set; }

        /// <summary>
        /// A card in stock never counts as restricted, whatever its device or user flags say.
        /// </summary>
        [BsonIgnore]
        public bool HasRestriction => !InStock && (DeviceHasRestriction || UserHasRestriction);

        /// <summary>
        /// A card that has never been accessed counts as a problem. Otherwise TotalDays must exceed
        /// 90, so an access 90.5 days ago gives true and one exactly 90 days ago gives false.
        /// </summary>
        [BsonIgnore]
        public bool HasLastAccessProblem => LastAccessTime.HasValue ? DateTimeUtil.Now.Subtract(LastAccessTime.Value).TotalDays > 90 : true;

        [BsonIgnore]
        public string Provider => ProviderTelecom.GetName(Iccid);

        [BsonIgnore]
        public string StatusName => ProviderTelecom.GetEnumStatusName(Status);

        /// <summary>
        /// The space is always emitted, so an unrestricted device yields " name" and a restricted
        /// one yields "* name".
        /// </summary>
        [BsonIgnore]
        public string DeviceNameFormatted => $"{(DeviceHasRestriction ? "*" : "")} {DeviceName ?? string.Empty}";

        [BsonIgnore]
        public string UserNameFormatted => $"{(UserHasRestriction ? "*" : "")} {UserName ?? string.Empty}";

        /// <summary>
        /// Uses the same rule as HasLastAccessProblem, so a card with no access time shows just "*
        /// ".
        /// </summary>
        [BsonIgnore]
        public string LastAccessTimeFormatted => $"{(HasLastAccessProblem ? "*" : "")} {LastAccessTime?.ToString("dd/MM/yy") ?? string.Empty}";

        /// <summary>
        /// Date-only text in day, month, two-digit-year order, empty when the date is null; the
        /// properties below follow the same pattern.
        /// </summary>
        [BsonIgnore]
        public string AskedCancelledTimeFormatted => $"{AskedCancelledTime?.ToString("dd/MM/yy") ?? string.Empty}";

        [BsonIgnore]
        public string SuspensionTimeFormatted => $"{SuspensionTime?.ToString("dd/MM/yy") ?? string.Empty}";

        [BsonIgnore]
        public string ActivationTimeFormatted => $"{ActivationTime?.ToString("dd/MM/yy") ?? string.Empty}";

        [BsonIgnore]
        public string StockTimeFormatted => $"{StockTime?.ToString("dd/MM/yy") ?? string.Empty}";

        [BsonIgnore]
        public string UpdateTimeFormatted => $"{UpdateTime?.ToString("dd/MM/yy") ?? string.Empty}";

        [BsonIgnore]
        public string NextSuspensionTimeFormatted => $"{NextSuspensionTime?.ToString("dd/MM/yy") ?? string.Empty}";

        [BsonIgnore]
        public string StartSuspensionTimeFormatted => $"{StartSuspensionTime?.ToString("dd/MM/yy") ?? string.Empty}";

        [BsonIgnore]
        public string EndSuspensionTimeFormatted => $"{EndSuspensionTime?.ToString("dd/MM/yy") ?? string.Empty}";


        [BsonIgnore]
        public string DeviceStatus { get; set; }

        [BsonIgnore]
        public string UserStatus {get; set;}

        [BsonIgnore]
        public string StatusColor
        {
            get 
            {
                // Red takes priority because the restriction test returns first, repeating
                // HasRestriction's rule. Orange also needs an activated card, so a card that was
                // never activated stays plain "view" even though it has no access time.
                string color = "view";
                if ((DeviceHasRestriction || UserHasRestriction) && !InStock)
                    return $"{color} red-row";
                
                if (HasLastAccessProblem && ActivationTime is not null)
                    return $"{color} orange-row";

                return color;
            }
        }

        [BsonIgnore]
        public string UsageFormatted
        {
            get {                
                // Empty usage and values given in bytes are both shown as a starred zero; Usage is
                // uppercased first, so "bytes" matches too.
                if(string.IsNullOrEmpty(Usage) || Usage.ToUpper().Contains("BYTES"))
                    return "* 0 MB";
                                
                // Kilobyte values become megabytes by dividing the number from Utils.OnlyNumeric
                // by 1000, so 2500 gives 2.5 MB. The comma replace keeps a dot as the decimal
                // separator when the current culture would print a comma. Anything else is passed
                // to Utils.FormatStringFromCSV.
                return Usage.ToUpper().Contains("KB") ? $"{Utils.OnlyNumeric(Usage) / 1000d} MB".Replace(",", ".") : Utils.FormatStringFromCSV(Usage);
            }
        }
    }
}
