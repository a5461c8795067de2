/*
 * Defines the settings records that are stored in MongoDB and exchanged as JSON. They cover driver
 * app options, partner and credential integrations, SaaS billing, RFID, notification and
 * maintenance options, and the column layouts for importing separated text files of expenses, lead
 * times and maintenances. The BSON attributes on each member decide what is written:
 * BsonIgnoreIfNull omits elements whose value is null, BsonRequired makes deserialization fail
 * when the element is absent, and BsonIgnore keeps computed or display-only values out of storage.
 * Computed members build display text from enum values and convert stored UTC times through the
 * ToLocal extension with the E_SOUTH_AMERICA_STANDARD_TIME zone. The types share no state and need
 * no call order.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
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
    /// <summary>
    /// Per-group options for the driver app; one record per DriverGroupId, with a record whose
    /// DriverGroupId is null or empty acting as the default.
    /// </summary>
    public class DriverAppSettings
    {
        /// <summary>
        /// With BsonIgnoreIfNull, the default record stored with a null id has no DriverGroupId
        /// element at all, so queries for it must match a missing or null field.
        /// </summary>
        [BsonIgnoreIfNull, Description("If DriverGroupId is null or empty -> is the default settings")]
        public string DriverGroupId { get; set; }

        [BsonIgnoreIfNull]
        public bool DisableIdentificationOutOfArea { get; set; }

        [BsonIgnoreIfNull]
        public bool PreventLeadTimeWithOpenChecklist { get; set; }

        [BsonIgnoreIfNull]
        public bool DoNotAllowIdentificationIfChecklistIsExpired { get; set; }

        [BsonIgnoreIfNull]
        public bool DoNotAllowAccessJourney { get; set; }

        [BsonIgnoreIfNull]
        public bool DoNotAllowAddNewType { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledOriginAsAreaForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableRouteOrderForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableRequiredPhotoForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableMaintenanceProgress { get; set; }

        [BsonIgnoreIfNull]
        public bool DisableShowAutomaticOdometerInExpense { get; set; }

        /// <summary>
        /// Enabled app modules as stored; ModulesNames derives its display list from this.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<EnumDriverAppModules> Modules { get; set; }

        [BsonIgnoreIfNull]
        public ExpenseFillingSetting ExpenseFillingSetting { get; set; }

        [BsonIgnoreIfNull]
        public AreaControlSetting AreaControlSetting { get; set; }

        [BsonIgnoreIfNull]
        public bool BlockerOutArea { get; set; }

        [BsonIgnoreIfNull]
        public List<string> AreasTypeBlockerOutArea { get; set; }

        /// <summary>
        /// Not persisted; holds the group's name only while the object is in memory.
        /// </summary>
        [BsonIgnore]
        public string DriverGroupName { get; set; }

        [BsonIgnore]
        public List<string> ModulesNames {
            get
            {
                List<string> modules = new List<string>();

                foreach( var module in Modules ?? new List<EnumDriverAppModules>())
                {
                    modules.Add(module.GetDescription());
                }

              // ModulesNames is built from the descriptions of Modules and sorted alphabetically,
              // so its order does not follow the stored module order. A record whose Modules is
              // null gives an empty list.
              return  modules.OrderBy(x => x).ToList();
            }
        }

        /// <summary>
        /// Not persisted; display names that sit alongside the ids in AreasTypeBlockerOutArea.
        /// </summary>
        [BsonIgnore]
        public List<string> AreasTypeNameBlockerOutArea { get; set; }

    }

    /// <summary>
    /// A selectable justification option, ordered by Order.
    /// </summary>
    public class LeadTimeJustificationSettings
    {
        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        public bool Delivered { get; set; }

        [BsonIgnoreIfNull]
        public string Description { get; set; }

        [BsonIgnoreIfNull]
        public int Order { get; set; }

        /// <summary>
        /// Joins order and text for display; Order 3 with Description "Late" gives "3 - Late".
        /// </summary>
        [BsonIgnore]
        public string DescriptionFormatted => $"{Order} - {Description}";

    }

    public class AlertWithoutSignalSetting
    {
        [BsonIgnoreIfNull]
        public int Minutes { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Devices { get; set; }
    }

    /// <summary>
    /// Debit integration state nested in UserSaaSSetting.
    /// </summary>
    public class DebitIntegration
    {
        [BsonIgnoreIfNull]
        public bool? Enabled { get; set; }

        [BsonIgnoreIfNull]
        public EnumDebitType? Type { get; set; }

        public string Token
        {
            // Switches on Type and returns a fixed string for the _2_SEARCH, _3_SEARCH and
            // _4_SEARCH cases; any other value, including a null Type, gives null.
            get
            {
                switch (Type)
                {
                    case EnumDebitType._2_SEARCH:
                        return "<debit-2-search-token>";
                    case EnumDebitType._3_SEARCH:
                        return "";
                    case EnumDebitType._4_SEARCH:
                        return "<debit-4-search-token>";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Stored with UTC kind, so values read back are marked as UTC.
        /// </summary>
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastTimeProcessed { get; set; }
    }

    /// <summary>
    /// A named credential whose token is also an ObjectId string, with the devices it applies to.
    /// </summary>
    public class CredentialSetting
    {
        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Token { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Devices { get; set; }

        /// <summary>
        /// Parses Token as an ObjectId and takes the creation time embedded in it, then converts it
        /// with ToLocal; a Token that is not a valid 24-digit hex ObjectId string makes
        /// ObjectId.Parse throw when this is read.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => ObjectId.Parse(Token).CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }

    /// <summary>
    /// Connection and state record for one external partner integration, including credentials, a
    /// file path, and the set of files already read.
    /// </summary>
    public class PartnerIntegration
    {
        [BsonIgnoreIfNull, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Display name taken from the enum member's name with underscores turned into spaces, so a
        /// member named A_B gives "A B"; a Partner value with no defined member makes Enum.GetName
        /// return null, and the result is then null.
        /// </summary>
        [BsonIgnore]
        public string Name => Enum.GetName(typeof(EnumPartnerIntegration), this.Partner)?.Replace("_", " ");

        /// <summary>
        /// Required in storage; Name is derived from it.
        /// </summary>
        [BsonRequired]
        public EnumPartnerIntegration Partner { get; set; }

        [BsonIgnoreIfNull, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }


        [BsonIgnoreIfNull]
        public string Code { get; set; }

        [BsonRequired]
        public bool Enabled { get; set; }

        [BsonRequired]
        public string UserName { get; set; }

        [BsonIgnoreIfNull]
        public string Password { get; set; }

        [BsonIgnoreIfNull]
        public string Token { get; set; }

        [BsonIgnoreIfNull]
        public string SecurityKey { get; set; }

        [BsonIgnoreIfNull]
        public string Path { get; set; }

        [BsonIgnoreIfNull]
        public int Index { get; set; }

        [BsonIgnoreIfNull]
        public string LastExcepetion { get; set; }


        /// <summary>
        /// A HashSet, so adding a file name that is already present leaves the set unchanged.
        /// </summary>
        [BsonIgnoreIfNull]
        public HashSet<string> FilesRead { get; set; }

        /// <summary>
        /// Required and stored as UTC; LocalCreationTime converts it for display.
        /// </summary>
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// Null whenever LastUpdateTime is null.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalLastUpdateTime => LastUpdateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull]
        public bool IsAutomaticOdometer { get; set; }

        [BsonIgnoreIfNull]
        public bool InconsistentFuelExpenseAlert { get; set; }
    }

    /// <summary>
    /// A map layer given by a name and a link.
    /// </summary>
    public class MyMapLayer
    {
        [BsonIgnoreIfNull]
        public string Name { get; set; }


        [BsonIgnoreIfNull]
        public string Link { get; set; }

        [BsonIgnoreIfNull]
        public bool IsIntegration { get; set; }
    }

    public class UserCommandSetting
    {
        [BsonIgnoreIfNull]
        public bool HasPermissionToSendSms { get; set; }
    }

    /// <summary>
    /// SaaS billing state for a user, with its debit integration nested inside.
    /// </summary>
    public class UserSaaSSetting
    {
        [BsonRequired]
        public bool Enabled { get; set; }

        [BsonIgnoreIfNull]
        public double? Value { get; set; }


        /// <summary>
        /// Stored as UTC; LocalStartedIn converts it and is null when this is null.
        /// </summary>
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartedIn { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LocalStartedIn => StartedIn?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// A public field rather than a property; the BSON attribute still applies to it.
        /// </summary>
        [BsonIgnoreIfNull]
        public DebitIntegration DebitIntegration;


    }


    /// <summary>
    /// RFID reader options stored per user.
    /// </summary>
    public class UserRfidSetting
    {
        [BsonIgnoreIfNull]
        public EnumRfidFrequency Frequency { get; set; }

        [BsonIgnoreIfNull]
        public EnumRfidProtocol Protocol { get; set; }

        [BsonIgnoreIfNull]
        public EnumRfidTrigger Trigger { get; set; }

        [BsonIgnoreIfNull]
        public int QuantityOfCardsPerReader { get; set; }

        [BsonIgnoreIfNull]
        public bool DriverRestriction { get; set; }

        [BsonIgnoreIfNull]
        public int Timeout { get; set; }
    }

    /// <summary>
    /// Which alert types a user receives and how they are shown.
    /// </summary>
    public class NotificationSetting
    {
        /// <summary>
        /// Enum values in the set are stored as Int32 numbers rather than names; the attribute has
        /// no BsonIgnoreIfNull, so a null set is written as a BSON null.
        /// </summary>
        [BsonRepresentation(BsonType.Int32)]
        public HashSet<EnumEventLogType> AllowedAlerts { get; set; }

        [BsonIgnoreIfNull]
        public List<AlertColor> AlertsColor { get; set; }

        [BsonIgnoreIfNull]
        public bool AutomaticHide { get; set; }

        [BsonIgnoreIfNull]
        public bool PlaySound { get; set; }

        /// <summary>
        /// Marked Obsolete but still mapped, so stored documents that contain the element still
        /// deserialize into it.
        /// </summary>
        [Obsolete, BsonIgnoreIfNull]
        public List<EventScoring> EventScoring { get; set; }

        [Obsolete, BsonIgnoreIfNull, Description("Seconds to consider speed exceeded in ranking")]
        public int? SecondsToConsiderSpeedExceeded { get; set; }


    }

    /// <summary>
    /// Thresholds for maintenance notices, each paired with a repeat interval in days, kilometers
    /// or hours.
    /// </summary>
    public class MaintenanceNotificationSetting
    {
        [BsonIgnoreIfNull]
        public int DaysBeforeMaintenance { get; set; }

        [BsonIgnoreIfNull]
        public int DaysForRepeat { get; set; }

        [BsonIgnoreIfNull]
        public int KilometersBeforeMaintenance { get; set; }

        [BsonIgnoreIfNull]
        public int KilometersForRepeat { get; set; }

        [BsonIgnoreIfNull]
        public int HoursBeforeMaintenance { get; set; }

        [BsonIgnoreIfNull]
        public int HoursForRepeat { get; set; }
    }

    /// <summary>
    /// Layout of a separated text file of expenses: the rows to skip at the start, the separator
    /// character, and column positions for each field, with optional columns as nullable indexes.
    /// </summary>
    public class ExpenseFileSetting
    {
        [BsonRequired]
        public string Id { get; set; }

        [BsonIgnoreIfNull]
        public string Image { get; set; }

        [BsonIgnoreIfNull]
        public string ProviderId { get; set; }

        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }

        [BsonIgnoreIfNull]
        public string CategoryId { get; set; }

        [BsonIgnoreIfNull]
        public string Category { get; set; }

        [BsonIgnoreIfNull]
        public string SubCategory { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public string Description { get; set; }

        /// <summary>
        /// Required like the other core layout values, so a stored layout missing any of them fails
        /// to deserialize.
        /// </summary>
        [BsonRequired]
        public int IgnoreFirstRolls { get; set; }

        [BsonRequired]
        public char Separator { get; set; }

        [BsonRequired]
        public int PlateIndex { get; set; }

        [BsonRequired]
        public int DateIndex { get; set; }

        [BsonRequired]
        public int TimeIndex { get; set; }

        /// <summary>
        /// Not persisted; exists only in memory.
        /// </summary>
        [BsonIgnore]
        public bool CheckIfCanMergeDateTime { get; set; }

        /// <summary>
        /// When a stored document lacks this element, deserialization fills in the format
        /// "dd/MM/yyyy HH:mm:ss".
        /// </summary>
        [BsonDefaultValue("dd/MM/yyyy HH:mm:ss")]
        public string DateTimeIndexFormat { get; set; }

        /// <summary>
        /// Optional columns are nullable; when null, the element is left out of the stored
        /// document.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? ReceiptNumberIndex { get; set; }

        [BsonRequired]
        public int ValueIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? QuantityIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? OdometerIndex { get; set; }

        /// <summary>
        /// A nullable int stored like the index fields; null leaves it out of the document.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? OdometerIndexMultiplier { get; set; }

        [BsonIgnoreIfNull]
        public int? DescriptionIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? CompanyDocumentIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? AverageByKmIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? ProviderNameIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? ProviderDocumentIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? ProviderAddressIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? CategoryIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? SubCategoryIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? DriverIndex { get; set; }

        [BsonIgnoreIfNull]
        public int? CostPerLiterIndex { get; set; }

        /// <summary>
        /// The PreSet values and UnitOfMeasurement are not persisted and live only on the in-memory
        /// object.
        /// </summary>
        [BsonIgnore]
        public string PreSetDocument { get; set; }

        [BsonIgnore]
        public string PreSetCategory { get; set; }

        [BsonIgnore]
        public string PreSetSubCategory { get; set; }

        [BsonIgnore]
        public EnumExpenseUnitOfMeasurement? UnitOfMeasurement { get; set; }

        [BsonIgnoreIfNull]
        public bool AllowDuplicate { get; set; }
    }

    /// <summary>
    /// Layout of a separated text file of lead times; every member is BsonRequired, so each must be
    /// present in the stored document.
    /// </summary>
    public class LeadTimeFileSetting
    {
        [BsonRequired]
        public string Id { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Description { get; set; }

        [BsonRequired]
        public int IgnoreFirstRolls { get; set; }

        [BsonRequired]
        public char Separator { get; set; }

        [BsonRequired]
        public int CodRefLeadTimeIndex { get; set; }

        [BsonRequired]
        public int PlateIndex { get; set; }

        [BsonRequired]
        public int DateIndex { get; set; }

        [BsonRequired]
        public int ClientCodeIndex { get; set; }

        [BsonRequired]
        public int ClientNameIndex { get; set; }

        [BsonRequired]
        public int StreetIndex { get; set; }

        [BsonRequired]
        public int CountyIndex { get; set; }

        [BsonRequired]
        public int StateIndex { get; set; }

        [BsonRequired]
        public int CepIndex { get; set; }
    }

    /// <summary>
    /// Layout of a separated text file of maintenances, with a required maintenance type and
    /// optional provider, branch and value columns.
    /// </summary>
    public class MaintenanceFileSetting
    {
        [BsonRequired]
        public string Id { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Description { get; set; }

        [BsonRequired]
        public int IgnoreFirstRolls { get; set; }

        [BsonRequired]
        public char Separator { get; set; }

        [BsonRequired]
        public int PlateIndex { get; set; }

        [BsonRequired]
        public EnumMaintenanceType MaintenanceType { get; set; }

        /// <summary>
        /// Falls back to an empty string when GetDescription returns null for the type.
        /// </summary>
        [BsonIgnore]
        public string MaintenanceTypeFormatted => this.MaintenanceType.GetDescription() ?? string.Empty;

        [BsonIgnoreIfNull]
        public string ProviderId { get; set; }

        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }

        [BsonIgnoreIfNull]
        public int? ProviderDocumentIndex { get; set; }

        [BsonIgnoreIfNull]
        public string BranchId { get; set; }

        [BsonIgnoreIfNull]
        public string BranchName { get; set; }

        [BsonIgnoreIfNull]
        public int? BranchDocumentIndex { get; set; }

        [BsonIgnoreIfNull]
        public EnumMaintenancePreventiveType? Type { get; set; }

        /// <summary>
        /// Empty string when no preventive type is set; otherwise the description of the set value.
        /// </summary>
        [BsonIgnore]
        public string TypeFormatted => Type.HasValue ? Type.GetDescription() : string.Empty;

        [BsonIgnoreIfNull]
        public int? MaintenanceValueIndex { get; set; }

        /// <summary>
        /// A list of maintenance names kept with the layout; MaintenancesIndex is a separate
        /// nullable column position.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> Maintenances { get; set; }

        [BsonIgnoreIfNull]
        public int? MaintenancesIndex { get; set; }

        /// <summary>
        /// Recipient list kept with the layout; omitted from storage when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> Recipients { get; set; }

        [BsonIgnoreIfNull]
        public int? MaintenanceCommentIndex { get; set; }
    }
    /// <summary>
    /// A short view of a user; it has no BSON attributes, so the driver's default mapping applies.
    /// </summary>
    public class UserSummary
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Document { get; set; }

        public bool Active { get; set; }
    }

    /// <summary>
    /// Obsolete scoring entry kept for NotificationSetting.EventScoring: an event number paired
    /// with a float score.
    /// </summary>
    public class EventScoring
    {
        public int Event { get; set; }
        public float Scoring { get; set; }
    }

    /// <summary>
    /// Pairs an event type with the color string used for it.
    /// </summary>
    public class AlertColor
    {
        public string Color { get; set; }

        public EnumEventLogType EventType { get; set; }
    }

    /// <summary>
    /// Named, ordered area status whose Id goes through ObjectIdConverter in JSON.
    /// </summary>
    public class AreaTypeStatus
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        public int Order { get; set; }

        public string Name { get; set; }

        [BsonIgnore]
        public string NameFormatted => $"{Order} - {Name}";
    }

    /// <summary>
    /// Tax choice together with a same-city flag.
    /// </summary>
    public class  TaxSetting
    {
        public bool SameCity { get; set; }

        public EnumUserTax Tax { get; set; }

        [BsonIgnore]
        public string TaxDescription => EnumHelper<EnumUserTax>.ToString(Tax);
    }
}
