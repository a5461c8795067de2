/*
 * Stores one alert for a DeviceId in MongoDB, with UTC start and end times, the configured limits,
 * the reached value, notification flags and the ids of messages it used. Members marked BsonIgnore
 * are computed on read: local times in the E_SOUTH_AMERICA_STANDARD_TIME zone and Portuguese
 * reason and detail texts. Alert types numbered 1 to 99 get texts built from the type's
 * description and limits; any other number returns the stored custom texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;

public class MachineAlert
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId Id { get; set; }

    [BsonRequired]
    [Description("Alert type")]
    public EnumAlertTypes AlertType { get; set; }

    [BsonIgnoreIfNull]
    [Description("Reached value")]
    public int? ReachedValue { get; set; }

    [BsonIgnoreIfNull]
    [Description("Exceeded duration")]
    public TimeSpan? TimeSpanExceeded => (EndDateTime - StartDateTime);

    [BsonIgnoreIfNull]
    [Description("Configured max value")]
    public int? ConfiguredMaxValue { get; set; }

    [BsonIgnoreIfNull]
    [Description("Configured min value")]
    public int? ConfiguredMinValue { get; set; }

    [BsonRequired]
    [Description("Started datetime")]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime StartDateTime { get; set; }


    /// <summary>
    /// Converted on every read and never stored; the stored value stays UTC.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalStartDateTime => DateTimeUtil.ToLocal(StartDateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonRequired]
    [Description("Finished datetime")]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime EndDateTime { get; set; }

    [BsonIgnore]
    public DateTime LocalEndDateTime => DateTimeUtil.ToLocal(EndDateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonRequired]
    [Description("Associated DeviceId")]
    public string DeviceId { get; set; }

    [BsonRequired]
    [Description("Associated MessagesIds")]
    public List<string> UsedMessagesIds { get; set; }

    [BsonIgnoreIfNull]
    [Description("Notified WhatsApp")]
    public bool FlagWhatsAppNotified { get; set; }

    [BsonIgnoreIfNull]
    [Description("Notified App")]
    public bool FlagAppNotified { get; set; }

    [BsonIgnoreIfNull]
    public int? WhatsAppNotificationCount { get; set; }

    [BsonIgnoreIfNull]
    public bool? IsInvalid { get; set; }

    [BsonIgnoreIfNull]
    public bool? IsWebAppOnly { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? ReadByUserId { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? ReadDateTime { get; set; }

    [BsonIgnoreIfNull]
    public string CustomAlertReason { get; set; }

    [BsonIgnoreIfNull]
    public string CustomAlertDetails { get; set; }

    [BsonIgnore]
    public string AlertReason
    {
        get
        {
            // Fora do intervalo 1 a 99 o alerta é custom, então retorna propriedade diretamente
            if ((int)AlertType < 1 || (int)AlertType > 99)
                return CustomAlertReason; 

            // For a built-in type, the reason is the type's GetDescription text wrapped in a fixed
            // Portuguese sentence.
            return ("Valor de " + AlertType.GetDescription() + " inadequado detectado.");
        }
    }

    [BsonIgnore]
    public string AlertDetails
    {
        get
        {
            // Fora do intervalo 1 a 99 o alerta é custom, então retorna propriedade diretamente
            if ((int)AlertType < 1 || (int)AlertType > 99)
                return CustomAlertDetails;

            // With no minimum only the maximum is reported, e.g. reached 120 and max 100 give
            // "...igual a 120 e excedeu o máximo configurado de 100."; with a minimum of 10 the
            // range sentence says "entre 10 e 100". Missing reached or max values print as "-".
            if (this.ConfiguredMinValue == null)
                return ("O valor recebido foi igual a " + (this.ReachedValue?.ToString() ?? "-") + " e excedeu o máximo configurado de " + (this.ConfiguredMaxValue?.ToString() ?? "-") + ".");
            else
                return ("O valor recebido foi igual a " + (this.ReachedValue?.ToString() ?? "-") + " e está fora do intervalo configurado. Ele deveria estar entre " + this.ConfiguredMinValue + " e " + (this.ConfiguredMaxValue?.ToString() ?? "-") + ".");
        }
    }
}
