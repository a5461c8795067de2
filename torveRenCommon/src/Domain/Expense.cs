/*
 * Defines the expense record stored in MongoDB and exchanged as JSON, together with the nested
 * traffic-fine and claim details, a small neighbour snapshot and two helper records for import
 * rows and prorate reprocessing. Amounts and readings are kept as integers, and each "Formatted"
 * property passes them through Utils.IntToDouble and prints them with "F" in the invariant
 * culture, which gives two decimals. Distance, hours and the per-km, per-hour, per-unit and
 * consumption figures are computed on demand from the current readings and the Previous snapshot,
 * so Previous must be filled before those properties are read. Properties marked BsonIgnore are
 * not written to the database. UTC dates are turned into local time only through the Local*
 * properties.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization; 
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using System.Runtime.CompilerServices;

namespace _torveRen.Common.Domain
{ 
    /// <summary>
    /// ObjectId references to the device, user, driver, branch and related expenses are written to
    /// JSON through ObjectIdConverter, and the derived metrics below all depend on Odometer,
    /// Hourmeter, Quantity, Value, CategoryType and Previous.
    /// </summary>
    public class Expense
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DeviceGroupId { get; set; }

        [BsonIgnoreIfNull]
        public uint DeviceShortId { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceGroupName { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId CreatorId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ProviderId { get; set; }

        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DriverId { get; set; }

        [BsonIgnoreIfNull]
        public string DriverName { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId BranchId { get; set; }

        [BsonIgnoreIfNull]
        public EnumExpenseType Type { get; set; }

        [BsonIgnoreIfNull]
        public EnumPartnerIntegration? Partner { get; set; }

        /// <summary>
        /// Maps the expense kind to its display label. Only VARIABLE and FIXED have labels, so the
        /// getter throws for any other Type value, including an unset cast value, and any code that
        /// lists or exports TypeName will fail on such a record.
        /// </summary>
        [BsonIgnore]
        public string TypeName
        {
            get
            {
                switch (Type)
                {
                    case EnumExpenseType.VARIABLE:
                        return "Variável";

                    case EnumExpenseType.FIXED:
                        return "Fixo";
                }

                throw new Exception($"EnumExpenseType.{Type} not found!");
            }
        }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? LinkedExpenseId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? AssignmentId { get; set; }

        [BsonIgnoreIfNull]
        public int? ProratedMonths { get; set; }

        [BsonIgnoreIfNull]
        public bool IsInconsistentFuelExpense { get; set; }

        /// <summary>
        /// True only when AssignmentId holds a value and that value is not ObjectId.Empty. Both a
        /// null and an empty id count as not prorated.
        /// </summary>
        [BsonRequired]
        public bool IsProrated => AssignmentId.HasValue && AssignmentId.Value != ObjectId.Empty;

        [BsonIgnoreIfNull]
        public EnumExpenseCategory CategoryType { get; set; }

        /// <summary>
        /// The label comes from the GetDescription extension on the category enum, and it is
        /// recomputed on every read.
        /// </summary>
        [BsonIgnore]
        public string ExpenseCategoryName =>  CategoryType.GetDescription();

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId TypeId { get; set; }

        [BsonIgnoreIfNull]
        public string Category { get; set; }

        [BsonIgnoreIfNull]
        public string SubCategory { get; set; }

        [BsonIgnoreIfNull]
        public string ReceiptNumber { get; set; }

        [BsonRequired]
        public int Value { get; set; }

        /// <summary>
        /// The same pattern is used for Quantity, Odometer and Hourmeter: the stored integer is
        /// converted by Utils.IntToDouble and printed with invariant "F", so a decimal point is
        /// used whatever the server culture.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted => Utils.IntToDouble(Value).ToString("F", CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        public int Quantity { get; set; }

        [BsonIgnore]
        public string QuantityFormatted => Utils.IntToDouble(Quantity).ToString("F", CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public int Odometer { get; set; }

        [BsonIgnore]
        public string OdometerFormatted => Utils.IntToDouble(Odometer).ToString("F", CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public int Hourmeter { get; set; }

        [BsonIgnore]
        public string HourmeterFormatted => Utils.IntToDouble(Hourmeter).ToString("F", CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        public string Description { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateOfExpense { get; set; }

        /// <summary>
        /// SpecifyKind forces the kind to Utc before conversion, because the value may arrive from
        /// JSON or code with an Unspecified kind. It is then converted with ToLocal for
        /// E_SOUTH_AMERICA_STANDARD_TIME.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateOfExpense => DateTime.SpecifyKind(DateOfExpense, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull]
        public int? ImportedOdometer { get; set; }

        /// <summary>
        /// An empty string, not "0.00", marks a missing imported reading, so blank and zero stay
        /// distinguishable in output.
        /// </summary>
        [BsonIgnore]
        public string ImportedOdometerFormatted => ImportedOdometer.HasValue ? Utils.IntToDouble(ImportedOdometer.Value).ToString("F", CultureInfo.InvariantCulture) : string.Empty;

        [BsonIgnoreIfNull]
        [Obsolete]
        public int Repeat { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceCostCenter { get; set; }

        [BsonIgnoreIfNull]
        public string DriverCostCenter { get; set; }

        [BsonIgnoreIfNull]
        public int? ExpectedAverageConsumption { get; set; }

        /// <summary>
        /// Prints "-" unless the category is FUEL and an expected value is present.
        /// </summary>
        [BsonIgnore]
        public string ExpectedAverageConsumptionFormatted => CategoryType == EnumExpenseCategory.FUEL && ExpectedAverageConsumption.HasValue ? Utils.IntToDouble(ExpectedAverageConsumption.Value).ToString("F", CultureInfo.InvariantCulture) : "-";

        [BsonIgnoreIfNull]
        public int? CostPerLiter { get; set; }

        [BsonIgnore]
        public string CostPerLiterFormatted => CostPerLiter.HasValue ? Utils.IntToDouble(CostPerLiter.Value).ToString("F", CultureInfo.InvariantCulture) : string.Empty;

        /// <summary>
        /// Previous?.Odometer is null only when Previous is null, and the result is then 0.
        /// Otherwise it is the difference from the previous reading: 15000 against a previous 12000
        /// gives 3000. A previous reading above the current one gives a negative distance.
        /// </summary>
        [BsonIgnoreIfNull]
        public int TotalDistance => Previous?.Odometer != null ? Odometer - Previous?.Odometer ?? 0 : 0;

        [BsonIgnore]
        public string TotalDistanceFormatted => Utils.IntToDouble(TotalDistance).ToString("F", CultureInfo.InvariantCulture);

        /// <summary>
        /// Works the same way on Hourmeter: a current reading of 520 against a previous 500 gives
        /// 20. It is 0 when Previous is missing.
        /// </summary>
        [BsonIgnoreIfNull]
        public int TotalHour => Previous?.Hourmeter != null ? Hourmeter - Previous?.Hourmeter ?? 0 : 0;

        [BsonIgnore]
        public string TotalHourFormatted => Utils.IntToDouble(TotalHour).ToString("F", CultureInfo.InvariantCulture);

        /// <summary>
        /// Divides the converted Value by the converted distance and converts back with
        /// Utils.DoubleToInt. A zero or negative distance, such as when there is no Previous,
        /// yields 0 instead of dividing by zero.
        /// </summary>
        [BsonIgnoreIfNull]
        public int CostPerKm => TotalDistance > 0 ? Utils.DoubleToInt(Utils.IntToDouble(Value) / Utils.IntToDouble(TotalDistance)) : 0;

        [BsonIgnore]
        public string CostPerKmFormatted => Utils.IntToDouble(CostPerKm).ToString("F", CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        public int CostPerHour => TotalHour > 0 ? Utils.DoubleToInt(Utils.IntToDouble(Value) / Utils.IntToDouble(TotalHour)) : 0;

        [BsonIgnore]
        public string CostPerHourFormatted => Utils.IntToDouble(CostPerHour).ToString("F", CultureInfo.InvariantCulture);

        /// <summary>
        /// Guarded by Quantity &gt; 0, so a missing or zero quantity gives 0. CostPerHour above
        /// uses the same guard on TotalHour.
        /// </summary>
        [BsonIgnoreIfNull]
        public int CostPerUnit => Quantity > 0 ? Utils.DoubleToInt(Utils.IntToDouble(Value) / Utils.IntToDouble(Quantity)) : 0;

        [BsonIgnore]
        public string CostPerUnitFormatted => Utils.IntToDouble(CostPerUnit).ToString("F", CultureInfo.InvariantCulture);

        /// <summary>
        /// Computed only for FUEL expenses with a positive Quantity, as distance divided by
        /// quantity. Without Previous the distance is 0, so the average is also 0.
        /// </summary>
        [BsonIgnoreIfNull]
        public int AverageConsumption => Quantity > 0 && CategoryType == EnumExpenseCategory.FUEL ? Utils.DoubleToInt(Utils.IntToDouble(TotalDistance) / Utils.IntToDouble(Quantity)) : 0;

        /// <summary>
        /// Non-fuel expenses print "-", but a fuel expense with no quantity or no Previous prints
        /// the zero value, not "-".
        /// </summary>
        [BsonIgnore]
        public string AverageConsumptionFormatted => CategoryType == EnumExpenseCategory.FUEL ? Utils.IntToDouble(AverageConsumption).ToString("F", CultureInfo.InvariantCulture) : "-";

        /// <summary>
        /// Snapshot of the neighbouring expense whose Odometer and Hourmeter serve as the baseline
        /// for TotalDistance and TotalHour. Next holds the following neighbour in the same shape.
        /// </summary>
        [BsonIgnoreIfNull]
        public PreviousNextExpense Previous { get; set; }

        [BsonIgnoreIfNull]
        public PreviousNextExpense Next { get; set; }

        [BsonIgnoreIfNull]
        public TrafficFine TrafficFine { get; set; }

        [BsonIgnoreIfNull]
        public Claim Claim { get; set; }


        /// <summary>
        /// Not persisted, so its value exists only on the in-memory object that set it.
        /// </summary>
        [BsonIgnore]
        public double TotalKmByDevice { get; set; }

        [BsonIgnoreIfNull]
        public int? RepeatForMonth { get; set; }

        [BsonIgnoreIfNull]
        public int? RepeatValue { get; set; }

        [BsonIgnoreIfNull]
        public double? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public double? Longitude { get; set; }

        /// <summary>
        /// Ignored for storage, unlike UserProductId below, so it does not survive a round trip
        /// through the database.
        /// </summary>
        [BsonIgnore]
        public string StockProductId { get; set; }

        [BsonIgnoreIfNull]
        public string UserProductId { get; set; }

        [BsonIgnoreIfNull]
        public bool IsUnderAnalysis { get; set; }
    }

    /// <summary>
    /// Holds the recovered amount for a claim expense, stored as an integer like the other amounts.
    /// </summary>
    public class Claim
    {
        [BsonIgnoreIfNull]
        public int? RecoveredValue { get; set; }

        /// <summary>
        /// An empty string marks no recovered value, keeping it distinct from a recovered zero.
        /// </summary>
        [BsonIgnore]
        public string RecoveredValueFormatted => RecoveredValue.HasValue ? Utils.IntToDouble(RecoveredValue.Value).ToString("F", CultureInfo.InvariantCulture) : string.Empty;
    }

    /// <summary>
    /// Traffic-fine details. Its dates are stored as UTC, and each has a Local* counterpart that is
    /// null when the stored date is null.
    /// </summary>
    public class TrafficFine
    {
        [BsonIgnoreIfNull]
        public EnumTrafficFineStatus? Status { get; set; }

        /// <summary>
        /// Uses the enum description when a status is set and an empty string otherwise.
        /// </summary>
        [BsonIgnore]
        public string StatusFormatted => Status?.GetDescription() ?? string.Empty;

        [BsonIgnoreIfNull]
        public string Situation { get; set; }

        /// <summary>
        /// It has no ignore-if-null attribute and is formatted through the same integer conversion
        /// as the amounts.
        /// </summary>
        public int Score { get; set; }

        [BsonIgnore]
        public string ScoreFormatted => Utils.IntToDouble(Score).ToString("F", CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Like LocalDateOfExpense, it forces the Utc kind before converting. The other Local*
        /// dates below follow the same rule.
        /// </summary>
        [BsonIgnoreIfNull]
        public DateTime? LocalDueDate => DueDate.HasValue ? DateTime.SpecifyKind(DueDate.Value, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : (DateTime?)null;

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DriverPresentedDate { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LocalDriverPresentedDate => DriverPresentedDate.HasValue ? DateTime.SpecifyKind(DriverPresentedDate.Value, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : (DateTime?)null;

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? PaymentDate { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LocalPaymentDate => PaymentDate.HasValue ? DateTime.SpecifyKind(PaymentDate.Value, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : (DateTime?)null;

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? AppelDate { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LocalAppelDate => AppelDate.HasValue ? DateTime.SpecifyKind(AppelDate.Value, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : (DateTime?)null;

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DriverChargedDate { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LocalDriverChargedDate => DriverChargedDate.HasValue ? DateTime.SpecifyKind(DriverChargedDate.Value, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : (DateTime?)null;

        [BsonIgnoreIfNull]
        public string State { get; set; }

        [BsonIgnoreIfNull]
        public string Barcode { get; set; }

        [BsonIgnoreIfNull]
        public string IssuingAuthority { get; set; }

        /// <summary>
        /// Pairs of an integer key with a string. This model does not interpret the key.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<KeyValuePair<int, string>> Documents { get; set; }

        [BsonIgnoreIfNull]
        public List<string> InternalDocuments { get; set; }
    }

    /// <summary>
    /// Carries both neighbours of an expense at once, in the same shape Expense uses for its
    /// Previous and Next properties.
    /// </summary>
    public class PreviousNextExpenseData
    {
        public PreviousNextExpense Previous { get; set; }
        public PreviousNextExpense Next { get; set; }
    }

    /// <summary>
    /// Holds only the id and the two meter readings, which is all the distance and hour
    /// calculations read from a neighbour.
    /// </summary>
    public class PreviousNextExpense
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        public int Odometer { get; set; }

        public int Hourmeter { get; set; }
    }

    /// <summary>
    /// One import row. Every field is a string, including the numeric and date fields, so no
    /// parsing or validation happens in this class.
    /// </summary>
    public class ExpenseDataImport
    {
        public string Plate { get; set; }
        public string DateOfExpense { get; set; }
        public string ReceiptNumber { get; set; }
        public string Value { get; set; }
        public string Quantity { get; set; }
        public string Odometer { get; set; }
        public string ExpectedAverageConsumption { get; set; }
        public string Description { get; set; }
        public string ProviderDocument { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties. ExpenseId is a string while Id is an ObjectId,
    /// and Date is stored with the Utc kind.
    /// </summary>
    public class ExpenseProrateReprocess
    {
        public ObjectId Id;
        public string ExpenseId;
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime Date;
    }
}
