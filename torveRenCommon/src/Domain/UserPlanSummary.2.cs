/*
 * Stores, for one plan type at a UTC instant, how many plans are active, blocked, inserted and
 * deleted, together with the matching money values and the monthly cost and revenue. All
 * properties marked BsonIgnore are computed from the stored fields when read and are never written
 * to MongoDB. Value* amounts are treated as cents and rendered as pt-BR currency. MonthlyCost and
 * MonthlyRevenue go through Utils.IntToDouble and are rendered as plain two-decimal numbers.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class UserPlanSummary
    {
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// UTC
        /// </summary>
        [BsonRequired()]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }


        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumUserPlanType Type { get; set; }

        [BsonIgnore]
        public string TypeName
        {
            get => Type.GetDescription();
        }

        [BsonRequired()]
        public long TotalActive { get; set; }

        [BsonIgnoreIfNull]
        public long TotalBlocked { get; set; }

        [BsonRequired()]
        public long TotalInserted { get; set; }

        [BsonRequired()]
        public long TotalDeleted { get; set; }

        [BsonRequired()]
        public long ValueActive { get; set; }

        [BsonIgnoreIfNull]
        public long ValueBlocked { get; set; }

        [BsonRequired()]
        public long ValueInserted { get; set; }

        [BsonRequired()]
        public long ValueDeleted { get; set; }


        [BsonIgnoreIfNull]
        public int MonthlyCost { get; set; }
        
        [BsonIgnore]
        public string MonthlyCostFormatted
        {
            // "F" with the invariant culture prints a '.' decimal separator and two fractional
            // digits whatever the server culture is, so the output is stable for machine
            // consumers.
            get => Utils.IntToDouble(MonthlyCost).ToString("F", CultureInfo.InvariantCulture);
        }

        [BsonIgnoreIfNull]
        public int MonthlyRevenue { get; set; }

        [BsonIgnore]
        public string MonthlyRevenueFormatted
        {
            get => Utils.IntToDouble(MonthlyRevenue).ToString("F", CultureInfo.InvariantCulture);
        }

        [BsonIgnore]
        public string ValueActiveFormatted
        {
            get
            {
                var cultureInfo = CultureInfo.GetCultureInfo("pt-BR");
                // Decimal division keeps the cents exact: ValueActive 123456 becomes 1234.56m,
                // which the pt-BR currency format renders as R$ 1.234,56. The same rule holds for
                // the other three Value* formatters below.
                return ((decimal)ValueActive / 100m).ToString("C", cultureInfo.NumberFormat);
            }
        }

        [BsonIgnore]
        public string ValueBlockedFormatted
        {
            get
            {
                var cultureInfo = CultureInfo.GetCultureInfo("pt-BR");
                return ((decimal)ValueBlocked / 100m).ToString("C", cultureInfo.NumberFormat);
            }
        }

        [BsonIgnore]
        public string ValueInsertedFormatted
        {
            get
            {
                var cultureInfo = CultureInfo.GetCultureInfo("pt-BR");
                return ((decimal)ValueInserted / 100m).ToString("C", cultureInfo.NumberFormat);
            }
        }

        [BsonIgnore]
        public string ValueDeletedFormatted
        {
            get
            {
                var cultureInfo = CultureInfo.GetCultureInfo("pt-BR");
                return ((decimal)ValueDeleted / 100m).ToString("C", cultureInfo.NumberFormat);
            }
        }
    }
}
