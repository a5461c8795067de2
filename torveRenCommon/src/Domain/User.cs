/*
 * Defines the account record as a MongoDB document that Newtonsoft can also serialize to JSON.
 * Members marked BsonIgnore are never written to the database. They hold either display text
 * computed from stored fields or figures, such as device and bill counts, that this type never
 * loads itself. Persisted members are mostly skipped when null, while those marked BsonRequired
 * must be present whenever a document is read back. Getters turn stored integer codes into
 * Portuguese display strings, and three of them throw for codes they do not map. The nested
 * ScoreWeightData holds per-event score weights and can optionally set all of them to one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using Convert = _torveRen.Common.Utilities.Convert;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// The debugger label reads UserName, which is not persisted, so a User just read from MongoDB
    /// shows no user name there until some code assigns one.
    /// </summary>
    [DebuggerDisplay("ID={ID}, UserName={UserName}")]
    public class User
    {
        #region Properties

        /// <summary>
        /// BsonId maps this property to the document's _id element, and ObjectIdConverter supplies
        /// its JSON form in both directions.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }

        /// <summary>
        /// Recomputed from ID on every read. IsSelvorix, IsRendavioMasterUser and IdAsStr all
        /// compare or return this text rather than the ObjectId itself.
        /// </summary>
        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId BranchId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId CompanyId { get; set; }

        /// <summary>
        /// Holds the id of a parent account. IsMasterUser treats an ObjectId.Empty value here as
        /// having no parent, and IsRendavioSubUser and IsDevClientUser compare it against fixed
        /// ids.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; }

        /// <summary>
        /// BsonIgnore keeps this out of the stored document, so a User deserialized from MongoDB
        /// has null here until assigned; the same holds for every BsonIgnore setter property below.
        /// </summary>
        [BsonIgnore]
        public string UserName { get; set; }

        [BsonIgnore]
        public string BranchName { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Responsables { get; set; }

        /// <summary>
        /// Not stored and not derived from Responsables anywhere in this class, so nothing here
        /// keeps the two in step.
        /// </summary>
        [BsonIgnore]
        public string ResponsablesString { get; set; }

        [BsonIgnoreIfNull]
        public string Responsible { get; set; }

        [BsonIgnoreIfNull]
        public string ResponsibleName { get; set; }

        [BsonIgnoreIfNull]
        [Description("União de contas para agrupamento de ratreadores e planos")]
        public List<string> MergedUsers { get; set; }

        /// <summary>
        /// BsonRequired makes deserialization fail when a stored document lacks this element.
        /// </summary>
        [BsonRequired]
        public Guid Guid { get; set; }

        [BsonIgnoreIfNull]
        public bool DoForceLogout { get; set; }

        [BsonIgnoreIfNull]
        public bool RefreshLogin { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? CountryId { get; set; }

        /// <summary>
        /// HasValue is checked first, so a null CountryId yields false without formatting anything;
        /// otherwise the id's text must equal the fixed id string exactly.
        /// </summary>
        [BsonIgnore]
        public bool IsInBrazil => CountryId.HasValue && CountryId.ToString() == "601d8bb4b28ce076884a4d45";

        [BsonIgnore]
        public string CountryName { get; set; }

        /// <summary>
        /// Marked Obsolete, so code that reads or writes it gets a compiler warning. TimeZoneInfoId
        /// is a separate string that this class never derives from this value.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? TimeZoneId { get; set; }

        [BsonIgnoreIfNull]
        public string TimeZoneInfoId { get; set; }

        [BsonIgnoreIfNull]
        public byte[] LogoImage { get; set; }

        [BsonIgnoreIfNull]
        public string LogoName { get; set; }

        /// <summary>
        /// Required on read, like Guid, IsCompany, Document, Email, Password, Status and
        /// CreationTime.
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public string TradeName { get; set; }

        [BsonIgnoreIfNull]
        public string ContactName { get; set; }

        /// <summary>
        /// Selects which mask DocumentFormatted applies to Document.
        /// </summary>
        [BsonRequired]
        public bool IsCompany { get; set; }

        /// <summary>
        /// May contain punctuation. DocumentFormatted keeps only the digits returned by
        /// Text.Text.OnlyNumbers before formatting them.
        /// </summary>
        [BsonRequired]
        public string Document { get; set; }

        [BsonIgnoreIfNull]
        public string Document2 { get; set; }

        [BsonIgnoreIfNull]
        public List<UserContact> Contacts { get; set; }
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// The setter accepts any int; this class does not check the values listed in the
        /// description.
        /// </summary>
        [Description("Payment day: 5, 10, 15 or 25")]
        public int PaymentDay { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LastCheckPayment { get; set; }

        [BsonIgnoreIfNull]
        public int NumberWorkingDaysBeforeBillDueDate { get; set; }

        [BsonRequired]
        public string Email { get; set; }

        [BsonIgnoreIfNull]
        public List<AreaTypeStatus> AreaTypeStatusFlow { get; set; }

        [BsonIgnoreIfNull]
        public List<string> AreasIdToComputeDistance { get; set; }

        [BsonIgnoreIfNull]
        public List<string> AreasIdToShowAlert { get; set; }

        [BsonIgnoreIfNull]
        public List<string> GroupOfDevicesWithStatusFlow { get; set; }

        [BsonIgnore]
        public string MentionValue => string.IsNullOrEmpty(Email) ? string.Empty : "@" + Email.Split('@')[0];

        [BsonIgnoreIfNull]
        public List<string> EmailsCarbonCopy { get; set; }

        [BsonIgnoreIfNull]
        [Description("Data of mobile or email to send the billing")]
        public List<Recipient> Billing { get; set; }

        [BsonIgnoreIfNull]
        [Description("Informações sobre como é o processo de cobrança de cliente com exceções")]
        public string BillingInformation { get; set; }

        [BsonIgnoreIfNull]
        public List<UserBillInformation> BillingInformations { get; set; }

        [BsonIgnoreIfNull]
        [Description("Details of driver's journey")]
        public List<DriverJourneySetting> DriverJourney { get; set; }

        [BsonRequired]
        public string Password { get; set; }

        [BsonIgnoreIfNull]
        public PasswordSecurity PasswordSecurity { get; set; }

        [BsonIgnoreIfNull]
        public bool CabAppAllowLoginWithoutPassword { get; set; }

        /// <summary>
        /// An integer code that StatusString and Summary decode; StatusString throws for any value
        /// outside 0 to 5.
        /// </summary>
        [BsonRequired]
        public int Status { get; set; }

        [BsonIgnoreIfNull]
        public int NumberSentRegistrationEmails { get; set; }

        /// <summary>
        /// The Utc kind makes the driver hand back this date as UTC; the same applies to the other
        /// BsonDateTimeOptions dates below.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? RegistrationEmailDateTime { get; set; }

        [BsonIgnoreIfNull]
        public int? LastCampaignStatus { get; set; }

        [BsonIgnoreIfNull]
        public string Observation { get; set; }

        /// <summary>
        /// The Int32 representation stores the enum's numeric value rather than its name.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumUserClassification Classification { get; set; }

        [BsonIgnoreIfNull]
        public int? PotencialFleetTotal { get; set; }

        /// <summary>
        /// Only A, B and C have labels. Any other Classification value, including an unset one that
        /// matches none of them, falls through to "--".
        /// </summary>
        [BsonIgnore]
        public string ClassificationString
        {
            get
            {
                switch (Classification)
                {
                    case EnumUserClassification.A:
                        return "A";
                    case EnumUserClassification.B:
                        return "B";
                    case EnumUserClassification.C:
                        return "C";
                }
                return "--";
            }
        }

        [BsonIgnoreIfNull]

        public TaxSetting TaxSetting { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumBusinessType BusinessType { get; set; }

        /// <summary>
        /// Three business types get Portuguese labels; every other value, including unknown ones,
        /// reads "Outros".
        /// </summary>
        [BsonIgnore]
        public string BusinessTypeString
        {
            get
            {
                switch (BusinessType)
                {
                    case EnumBusinessType.SUGAR_CANE:
                        return "Usina de Cana de Açucar";
                    case EnumBusinessType.RENTAL_CAR:
                        return "Locadora de Veículos";
                    case EnumBusinessType.RISK_MANAGER:
                        return "Gerenciadora de Risco";
                    default:
                        return "Outros";
                }
            }
        }

        /// <summary>
        /// True only for RISK_MANAGER, the same case that BusinessTypeString labels as a risk
        /// manager.
        /// </summary>
        [BsonIgnore]
        public bool IsGr => BusinessType == EnumBusinessType.RISK_MANAGER;

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumPrivilege Privileges { get; set; }

        /// <summary>
        /// The String representation stores each permission by its enum name, so renaming an
        /// EnumPermission member stops older documents from matching it.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public List<EnumPermission> Permissions { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool? HasPermissionToSendSmsCommand { get; set; }

        [BsonIgnoreIfNull]
        [Description("Campo para sabermos se usuário foi enviado para SPC/SERASA")]
        public bool HasBeenSentToProtest { get; set; }

        [BsonIgnoreIfNull]
        [Description("Campo para sabermos se usuário foi enviado para Cartório")]
        public bool HasBeenSentToRegistry { get; set; }

        [BsonIgnoreIfNull]
        [Description("Campo para sabermos se o intrumento de protesto está na empresa")]
        public bool IsRegistryInOffice { get; set; }

        [BsonIgnoreIfNull]
        [Description("Campo para evitar envio automatico para cartório")]
        public bool DoNotIncludeProtestInformation { get; set; }

        [BsonIgnoreIfNull]
        [Description("Campo para dizer o numeros de dias para cartório")]
        public int NumberOfDaysToProtest { get; set; }

        [BsonIgnoreIfNull]
        public bool IsBillSentByCarnet { get; set; }

        [BsonIgnoreIfNull]
        public bool IsPayingDebt { get; set; }

        [BsonIgnoreIfNull]
        public bool UpdateDriverListEmbedded { get; set; }

        [BsonIgnoreIfNull]
        public bool DoNotSendInvoiceCharging { get; set; }

        [BsonIgnoreIfNull]
        public bool LastSendDevicesWithoutSignal { get; set; }

        [BsonIgnoreIfNull]
        public List<MyMapLayer> MyMapLayers { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string BillingWalletCode { get; set; }

        /// <summary>
        /// Decoded by BankBillString. Because this is a plain int, an unset value is 0, which
        /// BankBillString maps to its first label rather than throwing.
        /// </summary>
        [BsonIgnoreIfNull]
        public int BankBill { get; set; }

        /// <summary>
        /// Decoded by PaymentTypeString, which accepts only 0 to 3.
        /// </summary>
        [BsonIgnoreIfNull]
        public int PaymentType { get; set; }

        [BsonIgnoreIfNull]
        public int MaxDaysToPayBill { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastCampaignDate { get; set; }

        /// <summary>
        /// Required, stored in UTC, and converted for display by LocalCreationTime.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ActivationTime { get; set; }

        /// <summary>
        /// The null-conditional call passes a missing ActivationTime through as null instead of
        /// converting it; LocalBlockingTime works the same way.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalActivationTime => ActivationTime?.ToLocal();

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? BlockingTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalBlockingTime => BlockingTime?.ToLocal();

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? BillTicketId { get; set; }

        [BsonIgnoreIfNull]
        public int BillStatus { get; set; }

        /// <summary>
        /// Non-nullable, so an unset due date is DateTime.MinValue rather than null.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime BillDueDate { get; set; }

        /// <summary>
        /// Returns DateTime.MinValue unchanged instead of passing it through ToLocal, so callers
        /// can keep testing for MinValue after the conversion.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalBillDueDate => BillDueDate != DateTime.MinValue
            ? BillDueDate.ToLocal()
            : DateTime.MinValue;

        [BsonIgnoreIfNull]
        public bool BillByBranch { get; set; }

        [BsonIgnoreIfNull]
        public bool OneBillPerBranch { get; set; }

        [Obsolete]
        public bool IsAllNewDevicesEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool IsAllDevicesEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool IsGroupSelectionModeActive { get; set; }

        [BsonIgnoreIfNull]
        public bool DisableShowAutomaticOdometerInExpense { get; set; }

        [BsonIgnoreIfNull]
        public string Cfop { get; set; }

        [BsonIgnoreIfNull]
        public List<PartnerIntegration> Integrations { get; set; }

        [BsonIgnoreIfNull]
        public ExpenseFillingSetting ExpenseFillingSetting { get; set; }

        [BsonIgnoreIfNull]
        public AreaControlSetting AreaControlSetting { get; set; }

        [BsonIgnoreIfNull]
        public LeadTimeSetting LeadTimeSetting { get; set; }

        [BsonIgnoreIfNull, Description("App configurations")]
        public MacroSetting MacroSetting { get; set; }

        [BsonIgnoreIfNull]
        public NotificationSetting NotificationSetting { get; set; }

        [BsonIgnoreIfNull]
        public bool SendBuzzerWithBlocker { get; set; }

        [BsonIgnoreIfNull]
        public int SpeedMaxToSendBlocker { get; set; }

        [BsonIgnoreIfNull]
        public MaintenanceNotificationSetting MaintenanceNotificationSetting { get; set; }

        [BsonIgnoreIfNull]
        public bool IsDriverAllowedToStartMaintenance { get; set; }

        [BsonIgnoreIfNull]
        public List<ExpenseFileSetting> ExpenseFileSetting { get; set; }

        [BsonIgnoreIfNull]
        public List<LeadTimeFileSetting> LeadTimeFileSettings { get; set; }

        [BsonIgnoreIfNull]
        public List<MaintenanceFileSetting> MaintenanceFileSettings { get; set; }

        [BsonIgnoreIfNull]
        public BankOfHourSetting BankOfHourSetting { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledLastDriver { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledDuplicateExpense { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledJourneyForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledLeadTimeForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableRouteOrderForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableAutomaticOdometerForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool KeepExpensesUnderAnalysis { get; set; }

        [BsonIgnoreIfNull]
        public int ExpenseAutomaticOdometerMaximumDifference { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableRequiredPhotoForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledOriginAsAreaForApp { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableMaintenanceProgress { get; set; }

        [BsonIgnoreIfNull]
        public bool PreventLeadTimeWithOpenChecklist { get; set; }

        [BsonIgnoreIfNull]
        public bool DoNotAllowAccessJourney { get; set; }

        [BsonIgnoreIfNull]
        public bool DoNotAllowIdentificationIfChecklistIsExpired { get; set; }

        [BsonIgnoreIfNull]
        public bool DoNotAllowAddNewType { get; set; }

        [BsonIgnoreIfNull]
        public string FooterTextJourneyPdf { get; set; }

        [BsonIgnoreIfNull]
        public InstallerSetting InstallerSetting { get; set; }

        [BsonIgnoreIfNull]
        public AlertWithoutSignalSetting AlertWithoutSignalSetting { get; set; }

        [BsonIgnoreIfNull]
        public UserCommandSetting CommandSetting { get; set; }

        [BsonIgnoreIfNull]
        public UserRfidSetting RfidSetting { get; set; }

        [BsonIgnoreIfNull]
        public UserSaaSSetting SaaSSetting { get; set; }

        [BsonIgnoreIfNull]
        public bool? OnTest { get; set; }

        [BsonIgnoreIfNull]
        public List<DashBoardGraphics> DashBoardGraphicsOrder { get; set; }

        /// <summary>
        /// Unlike LocalActivationTime, this always converts, because CreationTime is non-nullable
        /// and required.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal();

        /// <summary>
        /// Carries no Bson attribute, so it is always written, including a value of 0.
        /// </summary>
        public long Timestamp { get; set; }

        [BsonIgnore]
        public List<string> DevicesName { get; set; }

        /// <summary>
        /// Not stored. PlansDontMatch compares this with NumberOfPlans.
        /// </summary>
        [BsonIgnore]
        public long NumberOfDevices { get; set; }

        [BsonIgnore]
        public long NumberOfDevicesOnTest { get; set; }

        [BsonIgnore]
        public long NumberOfDevicesReadOnly { get; set; }

        [BsonIgnore]
        public long NumberOfPlans { get; set; }

        /// <summary>
        /// A whole-number amount. ValueOfPlansFormatted passes it to Convert.ToMoney for display.
        /// </summary>
        [BsonIgnore]
        public long ValueOfPlans { get; set; }

        [BsonIgnore]
        public string Address { get; set; }

        [BsonIgnoreIfNull]
        public string Telephone { get; set; }

        [BsonIgnoreIfNull]
        public string Uf { get; set; }

        [BsonIgnoreIfNull]
        public string CityCode { get; set; }

        [BsonIgnore]
        public UserAddress AddressData { get; set; }

        [BsonIgnore]
        public List<UserAddress> InstallersAddress { get; set; }

        [BsonIgnore]
        public List<UserTelephone> TelephoneData { get; set; }

        [BsonIgnore]
        public List<PointOfInterest> PointsOfInterest { get; set; }

        [BsonIgnore]
        public List<Device> Devices { get; set; }

        [BsonIgnore]
        public Company Company { get; set; }

        [BsonIgnore]
        public List<GeoFence> GeoFence { get; set; }

        [BsonIgnore]
        public List<Branch> Branches { get; set; }

        [BsonIgnore]
        public List<DeviceGroup> DeviceGroups { get; set; }

        [BsonIgnoreIfNull]
        public string DefaultDeviceGroupName { get; set; }

        [BsonIgnoreIfNull, Description("If null or empty -> allow all")]
        public List<DriverAppSettings> DriverAppSettings { get; set; }

        [BsonIgnoreIfNull]
        public List<LeadTimeJustificationSettings> LeadTimeJustifications { get; set; }

        /// <summary>
        /// A null or empty DefaultDeviceGroupName reads as "Outros"; any other value is returned as
        /// stored.
        /// </summary>
        [BsonIgnore]
        public string DefaultDeviceGroupNameFormatted
        {
            get { return string.IsNullOrEmpty(DefaultDeviceGroupName) ? "Outros" : DefaultDeviceGroupName; }
        }

        [BsonIgnore]
        public List<Driver> Drivers { get; set; }

        /// <summary>
        /// Convert here is the project's Utilities.Convert because of the using alias at the top.
        /// DocumentFormatted writes System.Convert in full to reach the framework class instead.
        /// </summary>
        [BsonIgnore]
        public string ValueOfPlansFormatted => Convert.ToMoney(ValueOfPlans);

        [BsonIgnore]
        public int NumberOfPendingBills { get; set; }

        [BsonIgnore]
        public int ValueOfPendingBills { get; set; }

        [BsonIgnore]
        public int ValueOfFutureBills { get; set; }

        /// <summary>
        /// Computed on every read as an int sum; for example, 300 future plus 150 pending gives
        /// 450, which ValueOfTotalBillsFormatted then formats.
        /// </summary>
        [BsonIgnore]
        public int ValueOfTotalBills => ValueOfFutureBills + ValueOfPendingBills;

        [BsonIgnore]
        public string ValueOfPendingBillsFormatted => Convert.ToMoney(ValueOfPendingBills);

        [BsonIgnore]
        public string ValueOfFutureBillsFormatted => Convert.ToMoney(ValueOfFutureBills);

        [BsonIgnore]
        public string ValueOfTotalBillsFormatted => Convert.ToMoney(ValueOfTotalBills);

        /// <summary>
        /// Compares two counts that are not persisted, so the result is meaningful only after both
        /// are assigned; for example, 10 devices and 9 plans gives true.
        /// </summary>
        [BsonIgnore]
        public bool PlansDontMatch => NumberOfDevices != NumberOfPlans;

        /// <summary>
        /// Returns an empty string for a null or empty Document. Otherwise it parses the digits as
        /// a long and applies a fixed mask, and the 0 placeholders restore any leading zeros lost
        /// in the parse.
        /// </summary>
        [BsonIgnore]
        public string DocumentFormatted
        {
            get
            {
                if (!string.IsNullOrEmpty(Document))
                {
                    if (!IsCompany)
                    {
                        // Individual mask with 11 digits: 12345678901 becomes "123.456.789-01",
                        // and 1234567890 becomes "012.345.678-90".
                        return System.Convert.ToInt64(Text.Text.OnlyNumbers(Document)).ToString("000\\.000\\.000\\-00");
                    }

                    // Company mask with 14 digits: 12345678000195 becomes "12.345.678/0001-95".
                    return System.Convert.ToInt64(Text.Text.OnlyNumbers(Document)).ToString("00\\.000\\.000\\/0000\\-00");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a Portuguese status label followed by an optional parenthesized list of
        /// collection flags, and throws for a Status it does not know.
        /// </summary>
        [BsonIgnore]
        public string StatusString
        {
            get
            {
                var protestList = new List<string>();

                // The in-office note is added only inside the registry branch, so
                // IsRegistryInOffice has no effect unless HasBeenSentToRegistry is also true.
                if (HasBeenSentToRegistry)
                {
                    protestList.Add("Cartório");

                    if (IsRegistryInOffice)
                    {
                        protestList.Add("Instrumento em posse da empresa");
                    }
                }

                if (HasBeenSentToProtest)
                {
                    protestList.Add("SPC");
                }

                // With the registry, in-office and protest flags all set and Status 3, the label
                // reads "Bloqueado (Cartório | Instrumento em posse da empresa | SPC)". With no
                // flags set, only "Bloqueado" remains.
                string protestDescription = protestList.Count > 0 ? $" ({string.Join(" | ", protestList)})" : string.Empty;

                switch (Status)
                {
                    case 1:
                        return $"Ativo{protestDescription}";
                    case 3:
                        return $"Bloqueado{protestDescription}";
                    case 2:
                        return $"Deletado{protestDescription}";
                    case 4:
                        return $"Jurídico{protestDescription}";
                    case 5:
                        return $"Retornado pelo Jurídico{protestDescription}";
                    case 0:
                        return $"Não Verificado{protestDescription}";
                    default:
                        // Any Status outside 0 to 5 raises a plain Exception that carries the
                        // value.
                        throw new Exception("Status not found:" + Status);
                }
            }
        }

        /// <summary>
        /// Maps four codes (0, 2, 3 and 6) to bank names; any other code, such as 1, raises an
        /// Exception that carries the value.
        /// </summary>
        [BsonIgnore]
        public string BankBillString
        {
            get
            {
                switch (BankBill)
                {
                    case 0:
                        return "Banco do Brasil";
                    case 6:
                        return "Bradesco";
                    case 2:
                        return "Sicredi";
                    case 3:
                        return "Sicoob";
                    default:
                        throw new Exception("EnumBank not found:" + BankBill);
                }
            }
        }

        /// <summary>
        /// Maps codes 0 to 3 to payment labels; the order of the case labels does not matter, and
        /// any other code throws.
        /// </summary>
        [BsonIgnore]
        public string PaymentTypeString
        {
            get
            {
                switch (PaymentType)
                {
                    case 0:
                        return "Boleto Registrado";
                    case 1:
                        return "Cartão de Crédito";
                    case 3:
                        return "Deposito Bancário";
                    case 2:
                        return "Dinheiro";
                    default:
                        throw new Exception("EnumPaymentStatus not found: " + PaymentType);
                }
            }
        }

        [BsonIgnore]
        public DateTime? LastBill { get; set; }

        /// <summary>
        /// True only when the hex text of ID equals one fixed id.
        /// </summary>
        [BsonIgnore]
        public bool IsSelvorix => ID_String == "5242c5dbefc3c60364ceeb59";

        /// <summary>
        /// True when ID_User equals ObjectId.Empty, which is also the value of an ObjectId that was
        /// never assigned.
        /// </summary>
        [BsonIgnore]
        public bool IsMasterUser => ID_User == ObjectId.Empty;

        [BsonIgnoreIfNull, Description("FleetApp Firebase Cloud Messaging Token")]
        public string FcmToken { get; set; }

        [BsonIgnoreIfNull, Description("FleetApp Firebase Cloud Messaging Tokens")]
        public List<string> FcmTokens { get; set; }

        [BsonIgnoreIfNull, Description("For FleetApp")]
        public string RefreshToken { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string FleetToken { get; set; }

        [BsonIgnoreIfNull, Description("Was used by API"), Obsolete]
        public string ApiToken { get; set; }

        [BsonIgnoreIfNull, Description("Used by API APP")]
        public string Pin { get; set; }

        [BsonIgnoreIfNull]
        public List<CredentialSetting> Credentials { get; set; }

        [BsonIgnoreIfNull]
        public RiskManagementProgram RiskManagementProgram { get; set; }

        /// <summary>
        /// Matches this account's own ID text, while IsRendavioSubUser matches the parent id, so
        /// the two are mutually exclusive unless an account is its own parent.
        /// </summary>
        [BsonIgnore]
        public bool IsRendavioMasterUser => ID_String == "5b040d92151d810d70d6181d";

        /// <summary>
        /// Sub-user test compares the parent account id with the same id IsRendavioMasterUser
        /// checks against ID_String.
        /// </summary>
        [BsonIgnore]
        public bool IsRendavioSubUser => ID_User == ObjectId.Parse("5b040d92151d810d70d6181d");

        /// <summary>
        /// Requires the fixed company id but excludes both the matching master account and its
        /// direct sub-users.
        /// </summary>
        [BsonIgnore]
        public bool IsRendavioClientUser => IsRendavioCompany && !IsRendavioMasterUser && !IsRendavioSubUser;

        /// <summary>
        /// True for the company checked by IsRendavioCompany and for one further company id.
        /// </summary>
        [BsonIgnore]
        public bool IsNorvelixCompany => IsRendavioCompany || CompanyId.ToString() == "588f2e77ba57d02cc837589e";

        /// <summary>
        /// Compares the text of CompanyId with one fixed id; IsNorvelixCompany and
        /// IsRendavioClientUser build on this result.
        /// </summary>
        [BsonIgnore]
        public bool IsRendavioCompany => CompanyId.ToString() == "5e6bc2b87fbbec3c117687a7";

        /// <summary>
        /// True when the text of CompanyId matches any of three fixed ids.
        /// </summary>
        [BsonIgnore]
        public bool Is3SatCompany =>
            CompanyId.ToString() == "588f2e77ba57d02cc837589d" ||
            CompanyId.ToString() == "677bce3a168d91d12632e81b" ||
            CompanyId.ToString() == "5d1cd713281db2fabee430a0";

        [BsonIgnore]
        public DateTime? FirstAccess { get; set; }

        [BsonIgnore]
        public DateTime? LastAccess { get; set; }

        [BsonIgnoreIfNull]
        public EnumLanguage Language { get; set; }

        /// <summary>
        /// Computed on every read through Mapping.GetName from the stored Language value.
        /// </summary>
        [BsonIgnore]
        public string LanguageName => Mapping.GetName(Language);

        [BsonIgnoreIfNull]
        public List<Period> DefaultPeriodOfMovement { get; set; }

        /// <summary>
        /// Builds a new UserSummary on every read, so changes to the returned object never flow
        /// back into this User. Active is true for both the ACTIVE and NOT_VERIFIED status codes,
        /// and Document reuses DocumentFormatted.
        /// </summary>
        [BsonIgnore]
        public UserSummary Summary =>
            new UserSummary
            {
                Id = ID.ToString(),
                Name = Name,
                Document = DocumentFormatted,
                Active = Status == EnumUserStatus.ACTIVE.ToInt() || Status == EnumUserStatus.NOT_VERIFIED.ToInt()
            };

        [BsonIgnoreIfNull]
        public bool IsPreferencesReport { get; set; }

        [BsonIgnoreIfNull]
        public List<EnumJourneyReport> ListJourneyReport { get; set; }

        [BsonIgnoreIfNull]
        public bool RankingConsumptionByExpenses { get; set; }

        [BsonIgnoreIfNull]
        public bool DriverTripByTrafficFine { get; set; }

        [BsonIgnoreIfNull]
        public ScoreWeightData ScoreWeight { get; set; }

        [BsonIgnoreIfNull] public string UpdateUserId { get; set; }

        [BsonIgnoreIfNull] public string UpdateUserName { get; set; }

        [BsonIgnoreIfNull]
        public List<string> LinkedUserAccountsIds { get; set; }

        [BsonIgnoreIfNull]
        public bool ChangeIconByType { get; set; }

        [BsonIgnoreIfNull, Description("Informações sobre os serviços de instalação do tecnico")]
        public string ServiceInformation { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }

        [BsonIgnoreIfNull]
        public EventSetting EventSetting { get; set; }

        [BsonIgnoreIfNull]
        public string FantasyName { get; set; }

        public bool EnabledEnrolmentWithName { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledNewGuideModal { get; set; }

        [BsonIgnoreIfNull]
        public bool EnabledNotCreationDevicesForExpense { get; set; }

        [BsonIgnoreIfNull]
        public string BlockingObservation { get; set; }

        [BsonIgnoreIfNull]
        public List<string> DriversId { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new User never has null here, and BsonIgnoreIfNull still
        /// writes the empty list.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> SelectedGroupIds { get; set; } = new List<string>();

        [BsonIgnore]
        public string CompanyIdAsStr => CompanyId.ToString();

        /// <summary>
        /// True both for the account whose ID is DevUserGalteRio and for any account whose parent
        /// ID_User is that id.
        /// </summary>
        [BsonIgnore]
        public bool IsDevClientUser => ID == DevUserGalteRio || ID_User == DevUserGalteRio;

        [BsonIgnore]
        public string IdAsStr => ID_String;

        [BsonIgnore]
        public string IdUserAsStr => ID_User.ToString();

        #endregion Properties

        /// <summary>
        /// Parsed once, when the type is initialized, and shared by all instances.
        /// IsRendavioSubUser, by contrast, parses its id again on every read.
        /// </summary>
        private static readonly ObjectId DevUserGalteRio = ObjectId.Parse("5db6e36c0d1a991190f566ff");

        /// <summary>
        /// Holds one optional weight per driving event plus a minimum distance; every weight is
        /// nullable, while MinimumDistance is not.
        /// </summary>
        public class ScoreWeightData
        {
            /// <summary>
            /// Leaves every weight null and MinimumDistance at 0.
            /// </summary>
            public ScoreWeightData()
            {
            }

            public ScoreWeightData(bool fillWithDefaults)
            {
                // A false flag gives the same state as the parameterless constructor.
                if (!fillWithDefaults)
                {
                    return;
                }

                // Sets the minimum distance and all eleven event weights to 1, so every event
                // weighs the same.
                MinimumDistance = 1;
                TrafficFine = 1;
                Speed = 1;
                SpeedInVia = 1;
                HarshAcceleration = 1;
                HarshBraking = 1;
                SharpCurve = 1;
                CriticalAcceleration = 1;
                CriticalBraking = 1;
                CriticalCurve = 1;
                MaxDirectionTime = 1;
                Idling = 1;
            }

            /// <summary>
            /// Non-nullable, so an object built without defaults carries 0 here rather than null.
            /// </summary>
            [Description("Minimum distance to compute the score")]
            public double MinimumDistance { get; set; }

            /// <summary>
            /// Null here is distinct from a weight of 0, and a document without this value reads
            /// back as null.
            /// </summary>
            public double? TrafficFine { get; set; }

            public double? Speed { get; set; }

            public double? SpeedInVia { get; set; }

            public double? HarshAcceleration { get; set; }

            public double? CriticalAcceleration { get; set; }

            public double? HarshBraking { get; set; }

            public double? CriticalBraking { get; set; }

            public double? SharpCurve { get; set; }

            public double? CriticalCurve { get; set; }

            public double? MaxDirectionTime { get; set; }

            public double? Idling { get; set; }
        }
    }
}
