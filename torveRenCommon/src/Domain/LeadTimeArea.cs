/*
 * Describes one stop on a route: the point, its invoices, pictures, load figures, justification
 * settings and the UTC times of entering and leaving. The persisted fields map to MongoDB, with
 * nulls omitted. Every BsonIgnore member is recomputed on each read from those fields. That covers
 * formatted names and times, seconds spent inside, whether the time limit was exceeded, load
 * summaries, and hex colours for the line and the point. Nothing computed is written back, so
 * changing a stored field changes every derived value with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class LeadTimeArea
{
    /// <summary>
    /// BsonRequired makes MongoDB deserialization throw when the element is missing, which applies
    /// here and to PointId, Name, Point and Order.
    /// </summary>
    [BsonRequired]
    public EnumTransitTimeAreaType Type { get; set; }

    [BsonRequired]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId PointId { get; set; }

    [BsonIgnoreIfNull]
    public string? Code { get; set; }

    [BsonRequired]
    public string Name { get; set; }

    /// <summary>
    /// AreaCode is prefixed only when it is non-empty, so AreaCode "A1" and Name "Store" give "A1 -
    /// Store". A null or empty AreaCode gives Name alone.
    /// </summary>
    [BsonIgnore]
    public string NameFormatted => !string.IsNullOrEmpty(AreaCode) ? $"{AreaCode} - {Name}" : Name;

    [BsonIgnoreIfNull]
    public List<string>? Invoices { get; set; }

    [BsonIgnoreIfNull]
    public string? Address { get; set; }

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string InvoicesFormatted => Invoices != null ? string.Join(", ", Invoices) : null;

    [BsonIgnoreIfNull]
    public string? InvoiceLink { get; set; }

    [BsonIgnoreIfNull]
    public string? Observation { get; set; }

    [BsonIgnoreIfNull]
    public List<string>? Pictures { get; set; }

    [BsonIgnoreIfNull]
    [Obsolete]
    public string? Picture { get; set; }

    [BsonIgnoreIfNull]
    public LeadTimeJustificationSettings? LeadTimeJustification { get; set; }

    [BsonRequired]
    public PointData Point { get; set; }

    [BsonIgnoreIfNull]
    public bool? OnTime { get; set; }

    /// <summary>
    /// All times here are UTC. Each Local* string property below converts its time with ToLocal and
    /// formats it as dd/MM/yy HH:mm, and yields null when the time is absent.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? ExpectedTimeIn { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? TimeIn { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? TimeOut { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? DeviceTimeIn { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? DeviceTimeOut { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? ExpectedDeliveryTime { get; set; }

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string? LocalTimeOut => TimeOut?.ToLocal().ToString("dd/MM/yy HH:mm");

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string? LocalTimeIn => TimeIn?.ToLocal().ToString("dd/MM/yy HH:mm");

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string? LocalDeviceTimeIn => DeviceTimeIn?.ToLocal().ToString("dd/MM/yy HH:mm");

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string? LocalDeviceTimeOut => DeviceTimeOut?.ToLocal().ToString("dd/MM/yy HH:mm");

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>    
    [BsonIgnore]
    [Description("In seconds")]
    public double TotalIn
    {
        // Returns the seconds from TimeIn to TimeOut only when both are set, and 0 otherwise. A
        // TimeOut earlier than TimeIn gives a negative value. TotalInFormatted and
        // MaxAllowedTimeInExceed both read this result.
        get { return TimeIn.HasValue && TimeOut.HasValue ? TimeOut.Value.Subtract(TimeIn.Value).TotalSeconds : 0; }
    }

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string TotalInFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalIn));

    /// <summary>
    /// A value of 0 or less turns off MaxAllowedTimeInExceed. That check compares TotalIn in
    /// minutes with this value, so 1800 seconds is 30 minutes and exceeds a limit of 25.
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("In minutes")]
    public int MaxTimeInMinutes { get; set; }

    /// <summary>
    /// Denota se o tempo dentro do cliente (TotalIn) excedeu o tempo máximo estipulado.
    /// </summary>
    [BsonIgnore]
    public bool MaxAllowedTimeInExceed => (TotalIn / 60) > MaxTimeInMinutes && MaxTimeInMinutes > 0;

    [BsonRequired]
    public int Order { get; set; }

    [BsonIgnoreIfNull]
    public double? Weight { get; set; }

    [BsonIgnoreIfNull]
    public double? Volume { get; set; }

    [BsonIgnoreIfNull]
    public double? Value { get; set; }

    [BsonIgnoreIfNull]
    public string? ReceiptNumber { get; set; }

    [BsonIgnoreIfNull]
    public string? AreaCode { get; set; }

    /// <summary>
    /// Campo não versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string GetDescription
    {
        get
        {
            // Appends each part only when its value is above zero, and a null compares as false,
            // so it is skipped. A part after an earlier one starts with "| ", while the first part
            // starts with a space unless it is volume. Volume 1.234, Weight 50, Value null and
            // limit 0 give "1.23 m³ | 50 kg ". Weight 50 alone gives " 50 kg ".
            var text = "";
            text += Volume > 0 ? $"{Math.Round(Volume.Value, 2)} m³ " : "";
            text += Weight > 0 ? (text != "" ? $"| {Math.Round(Weight.Value, 2)} kg " : $" {Math.Round(Weight.Value, 2)} kg ") : "";
            // The C2 format takes the currency symbol and separators from the current culture, and
            // so do the rounded numbers above.
            text += Value > 0 ? (text != "" ? $"| {Math.Round(Value.Value, 2):C2} " : $" {Math.Round(Value.Value, 2):C2} ") : "";
            text += MaxTimeInMinutes > 0 ? (text != "" ? $"| Tempo estimado: {MaxTimeInMinutes} min" : $" Tempo estimado: {MaxTimeInMinutes} min") : "";
            return text;
        }
    }

    /// <summary>
    /// Campo não versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string GeShortDescription
    {
        get
        {
            var text = "";
            // Same rules as GetDescription but limited to volume and weight, so Weight 50 alone
            // again gives " 50 kg ".
            text += Volume > 0 ? $"{Math.Round(Volume.Value, 2)} m³ " : "";
            text += Weight > 0 ? (text != "" ? $"| {Math.Round(Weight.Value, 2)} kg " : $" {Math.Round(Weight.Value, 2)} kg ") : "";
            return text;
        }
    }

    /// <summary>
    /// Campo nao versionado, apenas para referência
    /// </summary>
    [BsonIgnore]
    public string ColorCheckedLine
    {
        get
        {
            // Green needs both a TimeOut and Delivered true. A null justification counts as not
            // delivered.
            if (TimeOut.HasValue && (LeadTimeJustification?.Delivered ?? false))
                return "#2ecc71";

            // TimeOut is set but Delivered is false or missing, so the colour is yellow.
            if (TimeOut.HasValue && !(LeadTimeJustification?.Delivered ?? false))
                return "#f3cd12";

            // Red whenever TimeOut is absent, whatever the justification says.
            return "#ED4130";
        }
    }

    [BsonIgnore]
    public string ColorCheckedPoint
    {
        get
        {
            // Same green, yellow and red choice as ColorCheckedLine, but driven by TimeIn instead
            // of TimeOut.
            if (TimeIn.HasValue && (LeadTimeJustification?.Delivered ?? false))
                return "#2ecc71";

            if (TimeIn.HasValue && !(LeadTimeJustification?.Delivered ?? false))
                return "#f3cd12";

            return "#ED4130";
        }
    }
}
