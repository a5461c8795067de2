/*
 * Defines a revenue record stored in MongoDB and sent as JSON. It pairs persisted raw fields with
 * read-only [BsonIgnore] getters that format those fields for display. Money, quantity and weight
 * amounts are kept as integers in hundredths, and the formatted getters divide by 100, so a stored
 * 12345 reads as 123.45. Dates are persisted as UTC and shifted to local time only inside the
 * Local* getters. RevenueType is the embedded category list whose names TypesString joins. No
 * derived getter writes back, so changing a raw field is all it takes to change its text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class Revenue
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId BranchId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId CreatorId { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ProviderId { get; set; }

        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }

        /// <summary>
        /// This is nullable, unlike the other ids, so an unassigned driver is left out of the
        /// document instead of being stored.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DriverId { get; set; }

        [BsonIgnoreIfNull]
        public string DriverName { get; set; }

        [BsonRequired]
        public List<RevenueType> Types { get; set; }

        /// <summary>
        /// A null or empty Types list gives an empty string. Otherwise names are joined in list
        /// order, so types named Fuel and Toll become "Fuel, Toll".
        /// </summary>
        [BsonIgnore]
        public string TypesString
        {
            get
            {
                if (Types?.Count > 0)
                    return string.Join(", ", Types.Select(x => x.Name));
                else
                    return "";
            }
        }

        [BsonIgnoreIfNull]
        public string ReceiptNumber { get; set; }

        /// <summary>
        /// Holds hundredths of the currency unit, and every money getter depends on that scale.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Value { get; set; }

        [BsonIgnore]
        public string ValueFormatted
        {
            get
            {
                // An int? divided by a decimal stays nullable, so a null Value yields null through
                // ?. instead of throwing. A value of 12345 becomes 123.45 and prints in pt-BR
                // currency style, roughly R$ 123,45.
                return (Value / (decimal)100)?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        [BsonIgnoreIfNull]
        public int? CommodityValue { get; set; }

        [BsonIgnore]
        public string CommodityValueFormatted
        {
            get
            {
                return (CommodityValue / (decimal)100)?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }


        [BsonIgnoreIfNull]
        public int? NetValue { get; set; }

        /// <summary>
        /// Uses the same hundredths-to-currency rule as ValueFormatted, so null stays null.
        /// </summary>
        [BsonIgnore]
        public string NetValueFormatted
        {
            get
            {
                return (NetValue / (decimal)100)?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        [BsonIgnoreIfNull]
        public int? Quantity { get; set; }

        [BsonIgnore]
        public string QuantityFormatted
        {
            get
            {
                // This is not currency: 250 prints as 2.50 with a dot, because the pattern is a
                // fixed two decimals under the invariant culture.
                return (Quantity / (decimal)100)?.ToString("0.00", CultureInfo.InvariantCulture);
            }
        }

        [BsonIgnoreIfNull]
        public int? StipulatedFreight { get; set; }

        [BsonIgnoreIfNull]
        public int? DriverCommission { get; set; }//Comissão de motorista

        [BsonIgnoreIfNull]
        [Description("In Kg")]
        public int? Weight { get; set; }//Peso

        [BsonIgnore]
        public string WeightFormatted
        {
            get
            {
                // Currency formatting is used only for pt-BR grouping; the R$ symbol is then
                // stripped and the result trimmed, so 150000 gives 1.500,00. A null Weight still
                // yields null, because ?. skips the Replace and Trim in the same chain.
                return (Weight / (decimal)100)?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
            }
        }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime InputDate { get; set; }//Data de entrada no sistema

        [BsonIgnore]
        public DateTime LocalInputDate
        {
            get
            {
                // SpecifyKind stamps InputDate as UTC whatever Kind it arrived with, so a value
                // set from JSON or code is treated as UTC before ToLocal shifts it to the
                // EnumTimeZone zone.
                return DateTime.SpecifyKind(this.InputDate, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? InputEndDate { get; set; }//Data de finalização de inserir o serviço.

        [BsonIgnore]
        public DateTime? LocalInputEndDate
        {
            get
            {
                // A missing end date stays null.
                return InputEndDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }
        
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public int Odometer { get; set; }

        [BsonIgnore]
        public string OdometerFormatted
        {
            get {
                // The result of Utils.IntToDouble is printed with the "F" format under the
                // invariant culture, which gives two decimals and a dot separator.
                return Utils.IntToDouble(Odometer).ToString("F", CultureInfo.InvariantCulture);
            }
        }


        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public int? EndOdometer { get; set; }

        [BsonIgnore]
        public string EndOdometerFormatted
        {
            get
            {
                // A missing end reading gives an empty string instead of null, unlike the money
                // getters.
                return EndOdometer != null ? Utils.IntToDouble(EndOdometer.Value).ToString("F", CultureInfo.InvariantCulture) : string.Empty;
            }
        }

        [BsonIgnoreIfNull]
        public EnumRevenueNetValueCalculationType? NetValueCalculationType { get; set; }

        [BsonIgnore]
        public string NetValueCalculationName
        {
            get
            {
                // Null when no calculation type is set.
                return NetValueCalculationType?.GetDescription();
            }
        }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId AreaId { get; set; }

        [BsonIgnoreIfNull]
        public string AreaName { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId EndAreaId { get; set; }

        [BsonIgnoreIfNull]
        public string EndAreaName { get; set; }

        [BsonIgnoreIfNull]
        public bool SumToGrossRevenue { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }

        [BsonIgnoreIfNull]
        public int? Volume { get; set; }

        /// <summary>
        /// Also in hundredths, so ValuePerLiterFormatted scales it by 100 like the other money
        /// fields.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? ValuePerLiter { get; set; }

        [BsonIgnore]
        public string ValuePerLiterFormatted
        {
            get
            {
                return (ValuePerLiter / (decimal)100)?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        [BsonIgnoreIfNull]
        public int? WeightedAverageCost { get; set; }

        [BsonIgnore]
        public string WeightedAverageCostFormatted
        {
            get
            {
                return (WeightedAverageCost / (decimal)100)?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }


        [BsonIgnoreIfNull]
        public int? ProratedMonths { get; set; }

        [BsonIgnoreIfNull]
        public int? RepeatMonths { get; set; }

        [BsonIgnoreIfNull]
        public int? RepeatValue { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? AssignmentId { get; set; }//Id em caso de ratear

        [BsonIgnore]
        public bool IsProrated
        {
            get
            {
                // True only when AssignmentId has a value and that value is not ObjectId.Empty.
                // Both null and the empty id read as not prorated.
                return AssignmentId != null ? AssignmentId != ObjectId.Empty : false;
            }
        }
    }

    /// <summary>
    /// A user-owned revenue category. Revenue embeds a list of these and joins their Name values in
    /// TypesString.
    /// </summary>
    public class RevenueType
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public bool IsActive { get; set; }

        /// <summary>
        /// Stored as a BSON Int32, so the enum's numeric values persist rather than its names, and
        /// renumbering members changes how existing documents read.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumExpenseUnitOfMeasurement? UnitOfMeasurement { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? CreatorId { get; set; }
    }

}
