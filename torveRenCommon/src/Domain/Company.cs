/*
 * MongoDB-mapped documents for a company's settings and for its financial and contact records.
 * Company is the root document: stored members carry BsonRequired or BsonIgnoreIfNull, and
 * BsonIgnore members are computed on each read for display, such as the punctuated document
 * number, the address line, the telephone, the host and the HTML bank text. The telephone, tax,
 * OpenID Connect, RabbitMQ, alert and brand/model classes are embedded inside it.
 * CompanyConciliation, CompanyExpense and Contact each have their own BsonId key. Their money
 * fields hold integer cents and their dates are stored as UTC, with pt-BR currency and local-time
 * views derived on read.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class Company
    {

        #region Default Fields  

        /// <summary>
        /// In JSON the key is converted by NewtonsoftConverter.ObjectIdConverter, and in BSON it is
        /// the document _id.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId LastId { get; set; }

        [BsonRequired]
        public string Label { get; set; }

        [BsonRequired]
        public bool AgriculturalMarket { get; set; }
        #endregion

        #region isntance Data

        #region General Data

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string SocialName { get; set; }

        /// <summary>
        /// Stored as a number, so leading zeros are lost; DocumentFormatted pads them back.
        /// </summary>
        [BsonRequired]
        public long Document { get; set; }

        /// <summary>
        /// The custom numeric format pads to 14 digits and inserts the separators. For example,
        /// 12345678000195 becomes "12.345.678/0001-95" and 191 becomes "00.000.000/0001-91".
        /// </summary>
        [BsonIgnore]
        public string DocumentFormatted => Document.ToString(@"00\.000\.000\/0000\-00");

        [BsonIgnoreIfNull]
        public long StateRegistration { get; set; }

        [BsonIgnoreIfNull]
        public long MunicipalRegistration { get; set; }
        #endregion

        #region Address

        /// <summary>
        /// Joined without null checks. Address "Main St 1", City null and State "SP" yield "Main St
        /// 1, , SP".
        /// </summary>
        [BsonIgnore]
        public string FullAddress => $"{Address}, {City}, {State}";

        [BsonRequired]
        public string Address { get; set; }

        [BsonRequired]
        public string City { get; set; }

        [BsonRequired]
        public string State { get; set; }

        [BsonRequired]
        public long Postcode { get; set; }
        #endregion

        #region Contact
        [BsonRequired]
        public string Email { get; set; }

        [BsonIgnoreIfNull]
        public List<string> OperationalEmails { get; set; }

        [BsonIgnoreIfNull]
        public string NoReplyEmail { get; set; }

        /// <summary>
        /// TelephoneDefault reads this list and looks only for the first WORK entry.
        /// </summary>
        [BsonRequired]
        public List<CompanyTelephone> Telephones { get; set; }

        /// <summary>
        /// Returns "" when the list is null or empty, when there is no WORK entry, or when that
        /// entry has fewer than 10 digits. Otherwise the first two digits become an area code in
        /// parentheses, followed by four digits, a dash and the rest.
        /// </summary>
        [BsonIgnore]
        public string TelephoneDefault
        {
            get
            {
                var telefones = Telephones;
                if (telefones == null || telefones.Count == 0) return "";

                var work = telefones.FirstOrDefault(x => x.Type == EnumTelephoneType.WORK);
                // Only the first WORK telephone is checked. If it is too short the result is "",
                // even when a later WORK entry would format.
                if (work == null || work.Number.ToString().Length < 10)
                    return "";

                var number = work.Number.ToString();
                // 1134567890 gives "(11) 3456-7890". 11934567890 gives "(11) 9345-67890", because
                // all digits after the sixth go after the dash.
                return $"({number[..2]}) {number.Substring(2, 4)}-{number[6..]}";
            }
        }
        #endregion

        #region System And Web
        [BsonRequired]
        public string Domain { get; set; }

        /// <summary>
        /// The text before the first dot: "app.example.com" gives "app", and a domain without a dot
        /// is returned whole. A null Domain throws.
        /// </summary>
        [BsonIgnore]
        public string Host => Domain.Split('.')[0];

        [BsonIgnoreIfNull]
        public string Uri { get; set; }

        [BsonRequired]
        public string MainColor { get; set; }

        [BsonIgnoreIfNull]
        public CompanyTaxRetention TaxRetention { get; set; }
        #endregion

        #region Financial

        [BsonRequired]
        public string BankAccount { get; set; }

        /// <summary>
        /// Only "\n" is replaced, so "\r\n" leaves a "\r" before each "&lt;br&gt;". A null
        /// BankAccount throws.
        /// </summary>
        [BsonIgnore]
        public string BankAccountHtml => BankAccount.Replace("\n", "<br>");

        #endregion

        #region FIPE - Table Brand Type Model

        [BsonIgnoreIfNull]
        public bool ShowAllManufacturesBrands { get; set; }

        #endregion

        #region Web Anlaytics 
        [BsonIgnoreIfNull]
        public string GoogleAnalyticsCode { get; set; }
        #endregion

        #region Apps Settings

        [BsonIgnoreIfNull]
        public string AppUrlApple { get; set; }

        [BsonIgnoreIfNull]
        public string AppUrlGoogle { get; set; }

        #region Azure

        [BsonIgnoreIfNull]
        public OpenIdConnectData OpenIdConnectData { get; set; }

        #endregion

        #region Rabbit

        [BsonIgnoreIfNull]
        public RabbitMqData RabbitMqData { get; set; }

        #endregion


        #endregion

        #region specific marks

        /// <summary>
        /// Each Types entry pairs one EnumFipeSubType with a list of model names.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<Types> TypeAndModels { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Brands { get; set; }


        #region Alerts

        /// <summary>
        /// Two-level map: a setting is found as DefaultAlerts[outer].Alerts[inner]. The whole map
        /// is left out of the stored document when null.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Configurações de alerta padrão")]
        public Dictionary<string, DefaultAlert> DefaultAlerts { get; set; }

        /// <summary>
        /// Company-wide alert limits, keyed by the alert type code.
        /// </summary>
        [BsonIgnoreIfNull]
        public Dictionary<string, MaxAndMinAlertsValue> AlertsValue { get; set; }

        #endregion

        #region License

        /// <summary>
        /// Free-form string pairs, left out of the stored document when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public Dictionary<string, string> LicenseCodes { get; set; }

        #endregion

        [BsonIgnoreIfNull]
        public bool HideExpiredLicenceMachine { get; set; }


        #endregion

        #endregion

        #region Whatsapp support
        [BsonIgnoreIfNull]
        public string WhatsappSupportNumber { get; set; }
        #endregion

        #region Integration Axoft

        /// <summary>
        /// Nullable, so an unset value stays null and is not written.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? RenovationDuration { get; set; }

        #endregion 

        /// <summary>
        /// Free-form string settings, left out of the stored document when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public Dictionary<string,string> Params { get; set; }  
    }

    /// <summary>
    /// Groups DefaultAlertSetting entries by key inside one DefaultAlerts entry.
    /// </summary>
    public class DefaultAlert
    {
        [BsonIgnoreIfNull]
        [Description("Alertas")]
        public Dictionary<string, DefaultAlertSetting> Alerts { get; set; }
    }
    public class DefaultAlertSetting
    {
        /// <summary>
        /// Required on every stored setting, while MinValue and Timer may be null and are then not
        /// written.
        /// </summary>
        [BsonRequired]
        [Description("Valor máximo para o alerta")]
        public int MaxValue { get; set; }

        [BsonIgnoreIfNull]
        [Description("Valor mínimo para o alerta")]
        public int? MinValue { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tempo para gerar alerta")]
        public int? Timer { get; set; }

        [BsonRequired]
        [Description("Alerta de cabine habilitado para o alerta")]
        public bool IsCabinAlertEnabled { get; set; }
    }

    #region Nested 

    /// <summary>
    /// Number is a long, so a leading zero cannot be kept, and TelephoneDefault counts the digits
    /// of its decimal text.
    /// </summary>
    public class CompanyTelephone
    {
        [BsonRequired] public EnumTelephoneType Type { get; set; }

        [BsonRequired] public long Number { get; set; }
    }

    /// <summary>
    /// Each rate is a percentage held as a double, and all six are required when loading.
    /// </summary>
    public class CompanyTaxRetention
    {
        [BsonRequired]
        [Description("% percentage")]
        public double IssTracking { get; set; }

        [BsonRequired]
        [Description("% percentage")]
        public double IssOther { get; set; }

        [BsonRequired]
        [Description("% percentage")]
        public double Pis { get; set; }

        [BsonRequired]
        [Description("% percentage")]
        public double Cofins { get; set; }

        [BsonRequired]
        [Description("% percentage")]
        public double Ir { get; set; }

        [BsonRequired]
        [Description("% percentage")]
        public double Csll { get; set; }
    }

    /// <summary>
    /// Every member is left out when null; a stored record may lack any of them without a load
    /// error.
    /// </summary>
    public class OpenIdConnectData
    {
        [BsonIgnoreIfNull]
        public bool Enabled { get; set; }

        [BsonIgnoreIfNull]
        public string TenantId { get; set; }

        [BsonIgnoreIfNull]
        public string ClientId { get; set; }

        [BsonIgnoreIfNull]
        public string ClientSecret { get; set; }

        [BsonIgnoreIfNull]
        public string AadInstance { get; set; }

        [BsonIgnoreIfNull]
        public string RedirectUri { get; set; }

        [BsonIgnoreIfNull]
        public string SignUpSignInPolicyId { get; set; }

        [BsonIgnoreIfNull]
        public string EditProfilePolicyId { get; set; }

        [BsonIgnoreIfNull]
        public string ResetPasswordPolicyId { get; set; }

        [BsonIgnoreIfNull]
        public string TaskServiceUrl { get; set; }

        [BsonIgnoreIfNull]
        public string ApiIdentifier { get; set; }

        [BsonIgnoreIfNull]
        public string ReadScope { get; set; }

        [BsonIgnoreIfNull]
        public string WriteScope { get; set; }
    }

    /// <summary>
    /// All three are BsonRequired: loading fails when any of them is missing.
    /// </summary>
    public class RabbitMqData
    {
        [BsonRequired] public string Exchange { get; set; }

        [BsonRequired] public string Queue { get; set; }

        [BsonRequired] public bool Enabled { get; set; }
    }

    public class Types
    {
        [BsonIgnoreIfNull]
        public EnumFipeSubType Type { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Models { get; set; }
    }

    #region Conciliation

    /// <summary>
    /// Stand-alone record with its own BsonId, linked to a category by ID_Category.
    /// </summary>
    public class CompanyConciliation
    {
        [BsonId] public ObjectId ID { get; set; }

        /// <summary>
        /// ObjectId.ToString gives the 24-character hexadecimal form.
        /// </summary>
        [BsonIgnore] public string ID_String => ID.ToString();

        [BsonRequired] public ObjectId ID_Category { get; set; }

        [BsonIgnore] public string ID_Category_String => ID_Category.ToString();

        [BsonRequired] public string CategoryName { get; set; }

        [BsonIgnoreIfNull] public string SubCategoryName { get; set; }

        [BsonRequired] public int Bank { get; set; }

        [BsonRequired] public string Origin { get; set; }

        [BsonRequired] public string Lot { get; set; }

        [BsonRequired] public string Document { get; set; }

        [BsonRequired] public string Code { get; set; }

        [BsonRequired] public string Guid { get; set; }

        [BsonRequired] public string Description { get; set; }

        /// <summary>
        /// Amount in cents. The direction is carried by IsDebit, which ValueFormatted does not
        /// consider.
        /// </summary>
        [BsonRequired] public int Value { get; set; }

        /// <summary>
        /// The decimal cast comes before the division, so cents are kept: 12345 becomes 123.45 and
        /// prints as pt-BR currency "R$ 123,45", where integer division would give 123.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted => ((decimal)Value / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

        [BsonRequired] public bool IsDebit { get; set; }

        [BsonIgnoreIfNull] public bool DoNotAccount { get; set; }

        [BsonRequired] public string Observation { get; set; }

        /// <summary>
        /// Stored with DateTimeKind.Utc; LocalDate is the display value.
        /// </summary>
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime Date { get; set; }

        [BsonIgnore]
        public DateTime LocalDate => Date.ToLocal();
    }

    #endregion
    #region Expense

    /// <summary>
    /// Expense record with its own BsonId. Amounts are in cents, the status is an integer of
    /// EnumExpenseStatus, and History keeps earlier snapshots.
    /// </summary>
    public class CompanyExpense
    {
        #region BSon

        [BsonId]
        public ObjectId ID { get; set; }

        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonRequired]
        public ObjectId ID_User { get; set; }

        /// <summary>
        /// BsonRequired with a nullable type: the element must be present in the stored document
        /// but may hold null.
        /// </summary>
        [BsonRequired]
        public ObjectId? ID_ReceiptFile { get; set; }

        [BsonRequired]
        public ObjectId ID_Provider { get; set; }

        [BsonRequired]
        public int RecurringCode { get; set; }

        /// <summary>
        /// Not stored; empty after a load until the caller fills it, as with ExpenseTypeName.
        /// </summary>
        [BsonIgnore]
        public string ProviderName { get; set; }

        [BsonRequired]
        public ObjectId ID_ExpenseType { get; set; }

        [BsonIgnore]
        public string ExpenseTypeName { get; set; }

        [BsonRequired]
        public int PaymentType { get; set; }

        [BsonRequired]
        public int Status { get; set; }

        /// <summary>
        /// Maps the three known statuses to Portuguese labels. Any other value throws, so any code
        /// that reads this property, including a JSON serializer walking public properties, fails
        /// for an unknown status.
        /// </summary>
        [BsonIgnore]
        public string StatusName
        {
            get
            {
                switch (Status)
                {
                    case (int)EnumExpenseStatus.OPENED:
                        return "Em Aberto";
                    case (int)EnumExpenseStatus.PAID:
                        return "Pago";
                    case (int)EnumExpenseStatus.PAID_WAITING_RECEIPT:
                        return "Pago, esperando nota fiscal";
                    default:
                        throw new Exception("Status not found: " + Status);
                }
            }
        }
        /// <summary>
        /// Amount in cents, formatted by ValueFormatted with the same divide-by-100 pt-BR rule as
        /// the conciliation.
        /// </summary>
        [BsonRequired]
        public int Value { get; set; }

        [BsonIgnore]
        public string ValueFormatted => ((decimal)Value / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

        /// <summary>
        /// Also in cents, formatted by ValueFixedFormatted.
        /// </summary>
        [BsonRequired]
        public int ValueFixed { get; set; }

        [BsonIgnore]
        public string ValueFixedFormatted => ((decimal)ValueFixed / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

        [BsonRequired]
        public int Instalments { get; set; }

        [BsonRequired]
        public string ReceiptNumber { get; set; }   

        [BsonRequired]
        public string Description { get; set; }

        /// <summary>
        /// Must be present when loading but may be null; LocalCompetenceReceiptDate then stays
        /// null.
        /// </summary>
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CompetenceReceiptDate { get; set; }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PurchaseDate { get; set; }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DueDate { get; set; }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Snapshots stored inside this document.
        /// </summary>
        [BsonRequired] public List<CompanyExpenseHistory> History { get; set; }

        #endregion

        #region modifiyers

        [BsonIgnore]
        public DateTime LocalPurchaseDate => PurchaseDate.ToLocal();

        [BsonIgnore]
        public DateTime LocalDueDate => DueDate.ToLocal();

        [BsonIgnore]
        public DateTime? LocalCompetenceReceiptDate => CompetenceReceiptDate?.ToLocal();

        /// <summary>
        /// Only OPENED and PAID_WAITING_RECEIPT can expire, and any other status gives false.
        /// </summary>
        [BsonIgnore]
        public bool HasExpired {
            get
            {
                if (Status == EnumExpenseStatus.OPENED.ToInt() || Status == EnumExpenseStatus.PAID_WAITING_RECEIPT.ToInt())
                {
                    // Compares date parts only, using the stored DueDate rather than LocalDueDate.
                    // With a due date on the 10th, the result is false on the 10th and true from
                    // the 11th.
                    return DueDate.Date < (DateTimeUtil.Now.Date);
                }
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Para manter o arquivo de despesas atualizado até o contador (desativando e criando novas registros quando modificado)
    /// </summary>
    public class CompanyExpenseHistory
    {
        /// <summary>
        /// No Bson attributes here, so default driver mapping applies. The status is kept as the
        /// IsOpend flag instead of the integer Status.
        /// </summary>
        public ObjectId ID_User { get; set; }

        public ObjectId? ID_ReceiptFile { get; set; }

        public ObjectId ID_Provider { get; set; }

        public ObjectId ID_ExpenseType { get; set; }

        public int PaymentType { get; set; }

        public bool IsOpend { get; set; }

        public int Value { get; set; }

        public int ValueFixed { get; set; }

        public int Instalments { get; set; }

        public string ReceiptNumber { get; set; }

        public string Description { get; set; }

        public DateTime? CompetenceReceiptDate { get; set; }

        public DateTime PurchaseDate { get; set; }

        public DateTime DueDate { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    #endregion

    #region Contact

    /// <summary>
    /// Contact message record with its own BsonId; CreationTime is stored as UTC.
    /// </summary>
    public class Contact
    {
        #region BSon

        [BsonId]
        public ObjectId ID { get; set; }

        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Email { get; set; }

        [BsonRequired]
        public string Telephone { get; set; }

        [BsonRequired]
        public string Message { get; set; }

        /// <summary>
        /// Required flag, so loading fails when a stored contact lacks it.
        /// </summary>
        [BsonRequired]
        public bool IsOpened { get; set; }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        #endregion

        #region modifiyers

        /// <summary>
        /// Computed on each read from CreationTime through ToLocal; not stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal();

        #endregion
    }

    #endregion

    #endregion
}
