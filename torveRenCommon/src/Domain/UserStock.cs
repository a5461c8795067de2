/*
 * Maps a user's stock entry document: a product purchase with its status, product, provider and
 * device references, value in cents, optional liters and purchase date, plus a timeline of changes
 * made by users. Display properties format money and liters and convert UTC times to the
 * E_SOUTH_AMERICA_STANDARD_TIME zone through DateTimeUtil.ToLocal, and none of them are persisted.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class UserStock
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public EnumUserStockStatus Status { get; set; }
        [BsonIgnore]
        public string StatusFormatted => Status.GetDescription();
        [BsonIgnoreIfNull]
        public List<UserStockTimeLine> TimeLine { get; set; }
        [BsonRequired]
        public ObjectId UserProductId { get; set; }
        [BsonIgnoreIfNull]
        public string UserProductName { get; set; }
        [BsonIgnoreIfNull]
        public Nullable<EnumUserProductsType> UserProductType { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId ProviderId { get; set; }
        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId DeviceId { get; set; }
        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }
        [BsonIgnoreIfNull]
        public string ReceiptNumber { get; set; }
        [BsonIgnoreIfNull]
        public int Value { get; set; }
        /// <summary>
        /// Value holds cents, so 2599 becomes 25.99 and is rendered in Brazilian real currency
        /// format, as R$ 25,99.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted => ((decimal)Value / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonIgnoreIfNull]
        public Nullable<int> Liters { get; set; }
        /// <summary>
        /// Empty string when Liters has no value, otherwise the Utils.IntToDouble result with two
        /// invariant-culture decimals.
        /// </summary>
        [BsonIgnore]
        public string LitersFormatted => !Liters.HasValue ? string.Empty : Utils.IntToDouble(Liters.Value).ToString("F", CultureInfo.InvariantCulture);
        [BsonIgnoreIfNull]
        public DateTime? DateOfPurchase { get; set; }
        /// <summary>
        /// The stored date is marked as UTC before conversion, and a missing date stays null.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalDateOfPurchase => !DateOfPurchase.HasValue ? default(DateTime?) : DateTimeUtil.ToLocal(DateTime.SpecifyKind(DateOfPurchase.Value, DateTimeKind.Utc), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        /// <summary>
        /// Derived from the timestamp inside the ObjectId, so it has whole-second precision and
        /// needs no stored field.
        /// </summary>
        [BsonIgnore]
        public DateTime CreationTime => Id.CreationTime;
        [BsonIgnore]
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(DateTime.SpecifyKind(CreationTime, DateTimeKind.Utc), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }

    public class UserStockTimeLine
    {
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public string UserName { get; set; }
        [BsonRequired]
        public string Description { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Converts DateTime as read, and the attribute above makes the driver return it with UTC
        /// kind.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime => DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
