/*
 * Maps a stock item to a MongoDB document, with its StockHistory entries embedded as a list. Money
 * is kept as integer cents and dates as UTC, while the Status and State enums are written by name
 * rather than number. Members marked BsonIgnore are computed at read time for display only. They
 * turn UTC dates into local time through DateTimeUtil.ToLocal and cents into pt-BR currency text,
 * so they can change without touching stored data.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    //Stock Control
    public class Stock
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId CompanyId { get; set; }
        /// <summary>
        /// Stored in UTC; BsonRequired makes deserialization fail when a document lacks this
        /// element.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationDateTime { get; set; }
        /// <summary>
        /// Written as the enum member's name, not its number, so renaming a member of
        /// EnumStockStatus leaves existing documents holding names that no longer deserialize; the
        /// same holds for State below.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumStockStatus Status { get; set; }
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumStockState State { get; set; }
        /// <summary>
        /// Em centavos (exemplo valor de 12,30 será armazenado como 1230)
        /// </summary>
        [BsonRequired]
        public int Value { get; set; }
        /// <summary>
        /// Valor total do frete. Em centavos (exemplo valor de 12,30 será armazenado como 1230)
        /// </summary>
        [BsonRequired]
        public int FreightValue { get; set; }
        [BsonIgnoreIfNull]
        public string SerialNumber { get; set; }
        [BsonRequired]
        public string InvoiceNumber { get; set; }
        [BsonIgnoreIfNull]
        public string Observation { get; set; }
        /// <summary>
        /// The product fields below are nullable and, with BsonIgnoreIfNull, are left out of the
        /// document while null; an absent element reads back as null.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId? ProductId { get; set; }

        [BsonIgnoreIfNull]
        public string? ProductName { get; set; }
        [BsonIgnoreIfNull]
        public string? ProductCode { get; set; }
        [BsonIgnoreIfNull]
        public EnumProductType? ProductType { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? InstallerId { get; set; }
        [BsonIgnoreIfNull]
        public string InstallerName { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? UninstallerId { get; set; }
        [BsonIgnoreIfNull]
        public string UninstallerName { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? ProviderId { get; set; }
        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }
        [BsonIgnoreIfNull]
        [Description("Tipo de envio")]
        public EnumShipmentType? ShipmentType { get; set; }
        /// <summary>
        /// Empty string when no shipment type is set, otherwise the enum's description text from
        /// GetDescription.
        /// </summary>
        [BsonIgnore]
        public string ShipmentTypeFormatted => ShipmentType == null ? string.Empty : ShipmentType.Value.GetDescription();
        [BsonIgnoreIfNull]
        [Description("Transportadora")]
        public ObjectId? ClientId { get; set; }
        [BsonIgnoreIfNull]
        public string ClientName { get; set; }
        /// <summary>
        /// Computed on each read from the current UTC time, so it keeps growing; null when
        /// SendDateTime is unset. Example: a SendDateTime 36 hours before now gives 1.5. It does
        /// not look at DeliveryDateTime or ReturnDateTime.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? DaysInTransit => SendDateTime == null ? null : (DateTimeUtil.UtcNow - SendDateTime.Value).TotalDays;
        [BsonIgnoreIfNull]
        public string TrackingCode { get; set; }
        [BsonIgnoreIfNull]
        public string DiscardReason { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? PurchaseDateTime { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DeliveryDateTime { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? SendDateTime { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReturnDateTime { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? UninstallDateTime { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DiscardDateTime { get; set; }
        /// <summary>
        /// Embedded list of StockHistory entries; a null list is left out of the document.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<StockHistory> History { get; set; }
        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId ServiceOrderId { get; set; }
        [BsonIgnoreIfNull]
        public bool IsDefective { get; set; }

        #region Helpers
        /// <summary>
        /// Each Local helper converts the stored UTC value with the E_SOUTH_AMERICA_STANDARD_TIME
        /// zone; the nullable ones return null instead of converting.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationDateTime => DateTimeUtil.ToLocal(CreationDateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public DateTime? LocalPurchaseDateTime => PurchaseDateTime == null ? null : DateTimeUtil.ToLocal(PurchaseDateTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public DateTime? LocalDeliveryDateTime => DeliveryDateTime == null ? null : DateTimeUtil.ToLocal(DeliveryDateTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public DateTime? LocalSendDateTime => SendDateTime == null ? null : DateTimeUtil.ToLocal(SendDateTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public DateTime? LocalReturnDateTime => ReturnDateTime == null ? null : DateTimeUtil.ToLocal(ReturnDateTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public DateTime? LocalUninstallDateTime => UninstallDateTime == null ? null : DateTimeUtil.ToLocal(UninstallDateTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public DateTime? LocalDiscardDateTime => DiscardDateTime == null ? null : DateTimeUtil.ToLocal(DiscardDateTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Casts to decimal before dividing so the cents survive, since integer division would turn
        /// 1230 into 12. Example: 1230 becomes 12.30 and formats as R$ 12,30 under pt-BR currency
        /// rules.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted => ((decimal)Value / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonIgnore]
        public string FreightValueFormatted => ((decimal)FreightValue / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        /// <summary>
        /// Status and State display text comes from the enums' descriptions, not from the stored
        /// member names.
        /// </summary>
        [BsonIgnore]
        public string StatusName => Status.GetDescription();
        [BsonIgnore]
        public string StateName => State.GetDescription();
        /// <summary>
        /// Empty string when ProductType is null.
        /// </summary>
        [BsonIgnore]
        public string ProductTypeName => ProductType?.GetDescription() ?? string.Empty;

        /// <summary>
        /// Has no BsonDateTimeOptions of its own, so the driver's default DateTime settings apply
        /// when it is stored and read.
        /// </summary>
        [BsonIgnoreIfNull]
        public DateTime? ExpectedDeliveryDateTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalExpectedDeliveryDateTime => ExpectedDeliveryDateTime == null ? null : DateTimeUtil.ToLocal(ExpectedDeliveryDateTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        #endregion
    }

    /// <summary>
    /// One audit entry embedded in Stock.History, recording who made a change, its text and when;
    /// all four stored elements are required on read.
    /// </summary>
    public class StockHistory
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
        /// Display copy of DateTime converted to the E_SOUTH_AMERICA_STANDARD_TIME zone; not
        /// stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime => DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
