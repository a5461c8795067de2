/*
 * Tracks one stock entry for a user's product in MongoDB. It holds the current status, a timeline
 * of status changes, copied product, provider and device names, a price in cents and an optional
 * quantity. Properties that are not stored render the price as pt-BR currency and the quantity
 * through Utils.IntToDouble. They also turn purchase and creation instants from UTC into local
 * time with ToLocal and E_SOUTH_AMERICA_STANDARD_TIME. UserStockTimeLine holds each status change
 * with the user who made it and its UTC time.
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
        [BsonRequired()]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Status atual
        /// </summary>
        [BsonRequired()]
        public EnumUserStockStatus Status { get; set; }
        [BsonIgnore]
        public string StatusFormatted
        {
            get
            {
                return Status.GetDescription();
            }
        }

        /// <summary>
        /// Mudanças de status
        /// </summary>
        [BsonIgnoreIfNull]
        public List<UserStockTimeLine> TimeLine { get; set; }

        [BsonRequired()]
        public ObjectId UserProductId { get; set; }
        [BsonIgnoreIfNull]
        public string UserProductName { get; set; }
        [BsonIgnoreIfNull]
        public EnumUserProductsType? UserProductType { get; set; }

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

        /// <summary>
        /// Preço em centavos
        /// </summary>
        [BsonIgnoreIfNull]
        public int Value { get; set; }
        [BsonIgnore]
        public string ValueFormatted
        {
            get
            {
                var cultureInfo = CultureInfo.GetCultureInfo("pt-BR");
                // Value is in cents, so 1990 becomes 19.90m and renders as R$ 19,90.
                return ((decimal)Value / 100m).ToString("C", cultureInfo.NumberFormat);
            }
        }

        /// <summary>
        /// Quantidade em mil
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Liters { get; set; }
        [BsonIgnore]
        public string LitersFormatted
        {
            get
            {
                // An unset quantity renders as an empty string rather than as 0.00.
                if (Liters.HasValue == false) return string.Empty;
                return Utils.IntToDouble(Liters.Value).ToString("F", CultureInfo.InvariantCulture);
            }
        }

        [BsonIgnoreIfNull]
        public DateTime? DateOfPurchase { get; set; }
        [BsonIgnore]
        public DateTime? LocalDateOfPurchase
        {
            get
            {
                if (!DateOfPurchase.HasValue) return null;
                // This property has no BsonDateTimeOptions, so SpecifyKind relabels the value as
                // UTC, without shifting its ticks, before converting. Whatever Kind it comes back
                // with, it is treated as UTC.
                return DateTime.SpecifyKind(DateOfPurchase.Value, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnore]
        public DateTime CreationTime
        {
            // Read from the timestamp embedded in the ObjectId, so it has one-second resolution
            // and exists without any separate stored field.
            get { return Id.CreationTime; }
        }

        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get { return DateTime.SpecifyKind(CreationTime, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }
    }

    public class UserStockTimeLine
    {
        [BsonRequired()]
        public ObjectId UserId { get; set; }

        [BsonRequired()]
        public string UserName { get; set; }

        [BsonRequired()]
        public string Description { get; set; }

        [BsonRequired()]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalDateTime
        {
            // Unlike the conversions above, this has no SpecifyKind. It relies on the
            // BsonDateTimeOptions above marking the value as UTC when it is read back.
            get { return DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }
    }
}
