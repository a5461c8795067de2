/*
 * Holds one persisted summary of user plans for a point in time and plan type: counts and monetary
 * amounts for active, blocked, inserted and deleted plans, plus monthly cost and revenue. The
 * MongoDB driver reads and writes the stored fields. The [BsonIgnore] properties are computed on
 * each read for display and are never persisted.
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

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Type is stored as a 32-bit integer, so changing an enum member's numeric value changes
        /// what existing documents mean.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(MongoDB.Bson.BsonType.Int32)]
        public EnumUserPlanType Type { get; set; }

        [BsonIgnore]
        public string TypeName => Type.GetDescription();

        /// <summary>
        /// [BsonRequired] makes deserialization fail when the element is missing from a document,
        /// and this holds for each required total and value below.
        /// </summary>
        [BsonRequired]
        public long TotalActive { get; set; }

        [BsonIgnoreIfNull]
        public long TotalBlocked { get; set; }

        [BsonRequired]
        public long TotalInserted { get; set; }

        [BsonRequired]
        public long TotalDeleted { get; set; }

        [BsonRequired]
        public long ValueActive { get; set; }

        [BsonIgnoreIfNull]
        public long ValueBlocked { get; set; }

        [BsonRequired]
        public long ValueInserted { get; set; }

        [BsonRequired]
        public long ValueDeleted { get; set; }

        [BsonIgnoreIfNull]
        public int MonthlyCost { get; set; }

        /// <summary>
        /// After Utils.IntToDouble converts the stored integer, the invariant culture's "F" format
        /// renders two decimal places with a dot separator.
        /// </summary>
        [BsonIgnore]
        public string MonthlyCostFormatted => Utils.IntToDouble(MonthlyCost).ToString("F", CultureInfo.InvariantCulture);

        [BsonIgnoreIfNull]
        public int MonthlyRevenue { get; set; }

        [BsonIgnore]
        public string MonthlyRevenueFormatted => Utils.IntToDouble(MonthlyRevenue).ToString("F", CultureInfo.InvariantCulture);

        /// <summary>
        /// Value fields hold cents: ValueActive 12345 becomes 123.45 and is rendered in Brazilian
        /// real currency format, as R$ 123,45.
        /// </summary>
        [BsonIgnore]
        public string ValueActiveFormatted => ((decimal)ValueActive / 100).ToString("C",
            CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

        [BsonIgnore]
        public string ValueBlockedFormatted => ((decimal)ValueBlocked / 100).ToString("C",
            CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

        [BsonIgnore]
        public string ValueInsertedFormatted => ((decimal)ValueInserted / 100).ToString("C",
            CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

        [BsonIgnore]
        public string ValueDeletedFormatted => ((decimal)ValueDeleted / 100).ToString("C",
            CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
    }
}
