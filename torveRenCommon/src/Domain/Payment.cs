/*
 * MongoDB document for a payment made by a user, with money held as integer cents and the type and
 * status held as int codes. Ignored computed properties turn these values into display text.
 * ValueFormatted renders cents as pt-BR currency, PaymentTypeString and StatusString map the int
 * codes to localized strings from the Payments resources, and the Local* properties convert UTC
 * times to South America Standard Time. Both string mappers throw for codes they do not know, so
 * any code that reads them needs records with known codes.
 */
using _torveRen.Resources.General.Payments;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class Payment
    {
        [BsonId]
        public ObjectId ID { get; set; }
        /// <summary>
        /// Hex string form of the ObjectId, computed on read and not stored.
        /// </summary>
        [BsonIgnore]
        public string ID_String { get { return ID.ToString(); } }
        [BsonRequired]
        public ObjectId ID_User { get; set; }
        [BsonRequired]
        public string Code { get; set; }
        public string ID_Item { get; set; }
        public string TID { get; set; }
        public string Pan { get; set; }
        [BsonRequired]
        public int Value { get; set; }
        /// <summary>
        /// Value is in cents, and dividing by 100 as a decimal keeps the fraction. For example, a
        /// Value of 12345 becomes 123.45 and formats as R$ 123,45 under pt-BR.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted { get { return ((decimal)Value / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat); } }
        [BsonRequired]
        public int NumberInstalments { get; set; }
        [BsonRequired]
        public double Discount { get; set; }
        [BsonRequired]
        public int PaymentCurrency { get; set; }
        [BsonRequired]
        public int PaymentFlag { get; set; }
        [BsonRequired]
        public int PaymentSection { get; set; }
        [BsonRequired]
        public string CardNumber { get; set; }
        [BsonRequired]
        public int PaymentType { get; set; }
        [BsonIgnore]
        public string PaymentTypeString
        {
            get
            {
                // Maps the stored codes 1 to 7 to resource strings; every case returns, so the
                // order of the cases does not matter.
                switch (PaymentType)
                {
                    case 3:
                        return Resources.General.Payments.Index.Boleto;
                    case 1:
                        return Resources.General.Payments.Index.Money;
                    case 2:
                        // For credit card payments the instalment count shown is at least 1: a
                        // NumberInstalments of 0 or 1 gives " X1", and 3 gives " X3".
                        int InstalmentsQuantity = 1;
                        if (NumberInstalments > 1)
                            InstalmentsQuantity = NumberInstalments;
                        return Resources.General.Payments.Index.CreditCard + " X" + InstalmentsQuantity;
                    case 4:
                        return Resources.General.Payments.Index.Deposit;
                    case 5:
                        return Resources.General.Payments.Index.Check;
                    case 6:
                        return Resources.General.Payments.Index.Transfer;
                    case 7:
                        return Resources.General.Payments.Index.BankDrop;
                    default:
                        // Any other code, including 0 for an unset int, throws instead of
                        // returning text.
                        throw new Exception("EnumPaymentStatus not found: " + PaymentType);
                }
            }
        }
        [BsonRequired]
        public string Description { get; set; }
        [BsonRequired]
        public int Status { get; set; }
        [BsonIgnore]
        public string StatusString
        {
            get
            {
                // Only codes 1, 2 and 3 are mapped, and each of them returns from inside the
                // switch.
                switch (Status)
                {
                    case 2:
                        return Resources.General.Payments.Index.Accepted;
                    case 3:
                        return Resources.General.Payments.Index.Cancelled;
                    case 1:
                        return Resources.General.Payments.Index.Submitted;
                }
                // Reached only when Status matched no case, for example 0 or 4.
                throw new Exception("EnumPaymentStatus not found: " + Status);
            }
        }
        [BsonIgnoreIfNull]
        public int NetValue { get; set; }
        [BsonIgnoreIfNull]
        public int FeeValue { get; set; }
        /// <summary>
        /// DueTime and ReferTime are nullable, so they are omitted from the document when null, and
        /// their Local* companions then return null.
        /// </summary>
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DueTime { get; set; }
        [BsonIgnore]
        public DateTime? LocalDueTime { get { if (DueTime == null) return null; return ((DateTime)DueTime).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReferTime { get; set; }
        [BsonIgnore]
        public DateTime? LocalReferTime { get { if (ReferTime == null) return null; return ((DateTime)ReferTime).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        [BsonIgnore]
        public DateTime LocalCreationTime { get { return CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        [BsonIgnoreIfNull]
        public string BranchDocument { get; set; }
    }
}
