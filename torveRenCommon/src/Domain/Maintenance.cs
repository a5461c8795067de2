/*
 * Models a maintenance record for a device, persisted to MongoDB, with stored fields mapped for
 * BSON and many [BsonIgnore] computed properties that turn them into Portuguese display text.
 * StartValue, ActualValue, EndValue and ExecutedValue share one long unit chosen by Type, so the
 * value formatters and DiffValue switch on Type to scale them: meters shown as whole km, ticks as
 * dates, minutes as whole hours. DiffValue feeds both DiffValueFormatted and Expired. UTC
 * timestamps are read back through Local* properties that call DateTimeUtil.ToLocal with a fixed
 * South America zone, and MaintenanceTime is derived from two of those.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class Maintenance
    {
        [BsonId]
        [Description("Identificator")]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        [Description("Pegar empresa por Id")]
        public ObjectId BranchId { get; set; }

        /// <summary>
        /// Excluded from BSON, so after a load it holds null unless other code sets it; the same
        /// holds for UserName, DriverName and Device.
        /// </summary>
        [BsonIgnore]
        [Description("Branch Name")]
        public string BranchName { get; set; }

        [BsonRequired]
        [Description("User Id")]
        public ObjectId UserId { get; set; }

        [BsonIgnore]
        [Description("User name")]
        public string UserName { get; set; }

        [BsonIgnoreIfNull]
        [Description("Driver Id")]
        public ObjectId DriverId { get; set; }

        [BsonIgnore]
        [Description("Driver name")]
        public string DriverName { get; set; }

        [BsonIgnoreIfNull]
        [Description("List e-mail notification")]
        public List<string> Recipients { get; set; }

        [BsonRequired]
        [Description("Device Id")]
        public ObjectId DeviceId { get; set; }

        [BsonIgnoreIfNull]
        public uint DeviceShortId { get; set; }

        [BsonIgnore]
        [Description("Device object - no persistent")]
        public Device Device { get; set; }

        /// <summary>
        /// Nullable, unlike the other ids here, and written to JSON through ObjectIdConverter.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Device Group Id")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DeviceGroupId { get; set; }

        [BsonIgnoreIfNull]
        [Description("Device group name")]
        public string DeviceGroupName { get; set; }

        /// <summary>
        /// Stored as Int32, so the database holds the enum's numeric values rather than its names;
        /// renumbering members changes how existing records read.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.Int32)]
        [Description("Status maintenance")]
        public EnumMaintenanceStatus Status { get; set; }

        [BsonIgnore]
        public string StatusFormatted
        {
            get
            {
                // Statuses not listed, including any added to the enum later, show as "-" instead
                // of throwing.
                return Status switch
                {
                    EnumMaintenanceStatus.OPENED => "Programada",
                    EnumMaintenanceStatus.PENDING => "Pendente",
                    EnumMaintenanceStatus.IN_PROGRESS => "Em progresso",
                    EnumMaintenanceStatus.DELETED => "Deletada",
                    EnumMaintenanceStatus.FINISHED => "Finalizada",
                    EnumMaintenanceStatus.CANCELED => "Cancelada",
                    EnumMaintenanceStatus.IN_ANALYSIS => "Em análise",
                    EnumMaintenanceStatus.REFUSED => "Rejeitada",
                    _ => "-",
                };
            }
        }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        [Description("Type maintenance")]
        public EnumMaintenanceType MaintenanceType { get; set; }

        [BsonIgnore]
        public string MaintenanceTypeFormatted
        {
            get
            {
                return MaintenanceType switch
                {
                    EnumMaintenanceType.PREVENTIVE => "Preventiva",
                    EnumMaintenanceType.CORRECTIVE => "Corretiva",
                    _ => "-",
                };
            }
        }

        /// <summary>
        /// Selects the unit of StartValue, ActualValue, EndValue and ExecutedValue and the branch
        /// taken by every formatter below.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        [Description("maintenance")]
        public EnumMaintenancePreventiveType Type { get; set; }        

        [BsonIgnore]
        public string TypeFormatted
        {
            get
            {
                // Unlike the value formatters, an unmapped Type throws here, so any reader of this
                // property, such as a serializer of public getters, fails for that record.
                return Type switch
                {
                    EnumMaintenancePreventiveType.KM => "Km",
                    EnumMaintenancePreventiveType.DATE => "Data",
                    EnumMaintenancePreventiveType.HOURMETER_ENGINE => "Horímetro",
                    EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL => "Horímetro Industrial",
                    EnumMaintenancePreventiveType.RED_STOP_ALERT => "Alerta CAN",
                    _ => throw new Exception("EnumMaintenceType not found" + Type.ToString()),
                };
            }
        }

        [BsonIgnoreIfNull]
        [Description("PREVIOUS VALUE >>> Store the value: km = meters | date = Ticks | hour = minutes")]
        public long StartValue { get; set; }

        [BsonIgnore]
        public string StartValueFormatted
        {
            get
            {
                
                    // KM uses integer division, so 12,345,678 meters shows as "12345"; a DATE
                    // value of 0 gives "" rather than the year 0001, and RED_STOP_ALERT falls to
                    // "".
                    return Type switch
                    {
                        EnumMaintenancePreventiveType.KM => $"{(StartValue / 1000)}",

                        EnumMaintenancePreventiveType.DATE => StartValue > 0 ? new DateTime(StartValue).ToString("dd/MM/yyyy") : "",

                        EnumMaintenancePreventiveType.HOURMETER_ENGINE => $"{(StartValue / 60)}",

                        EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL => $"{(StartValue / 60)}",

                        _ => "",
                    };
               
            }
        }

        [BsonIgnoreIfNull]
        [Description("CURRENT VALUE >>> Store the value: km = meters | date = Ticks | hour = minutes")]
        public long ActualValue { get; set; }

        [BsonIgnore]
        public string ActualValueFormatted
        {
            get
            {
                // For DATE this shows today's date from DateTimeUtil.Now; ActualValue is not read
                // in that case.
                return Type switch
                {
                    EnumMaintenancePreventiveType.KM => $"{(ActualValue / 1000)}",

                    EnumMaintenancePreventiveType.DATE => $"{DateTimeUtil.Now:dd/MM/yyyy}",

                    EnumMaintenancePreventiveType.HOURMETER_ENGINE => $"{(ActualValue / 60)}",

                    EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL => $"{(ActualValue / 60)}",

                    _ => "",
                };
            }
        }

        [BsonRequired]
        [Description("PLANNING VALUE >>> Store the value: km = meters | date = Ticks | hour = minutes")]
        public long EndValue { get; set; }

        [BsonIgnore]
        public string EndValueFormatted
        {
            get
            {
                
                    // Same scaling as StartValueFormatted: 7,200 minutes on an hourmeter shows as
                    // "120".
                    return Type switch
                    {
                        EnumMaintenancePreventiveType.KM => $"{(EndValue / 1000)}",

                        EnumMaintenancePreventiveType.DATE => EndValue > 0 ? new DateTime(EndValue).ToString("dd/MM/yyyy") : "",

                        EnumMaintenancePreventiveType.HOURMETER_ENGINE => $"{(EndValue / 60)}",

                        EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL => $"{(EndValue / 60)}",

                        _ => "",
                    };
                
            }
        }

        [BsonIgnoreIfNull]
        [Description("EXECUTED VALUE >>> Store the value: km = meters | date = Ticks | hour = minutes")]
        public long ExecutedValue { get; set; }

        [BsonIgnore]
        public string ExecutedValueFormatted
        {
            get
            {
                // Same scaling as StartValueFormatted, with 0 shown as "" for DATE.
                return Type switch
                {
                    EnumMaintenancePreventiveType.KM => $"{(ExecutedValue / 1000)}",

                    EnumMaintenancePreventiveType.DATE => ExecutedValue > 0 ? new DateTime(ExecutedValue).ToString("dd/MM/yyyy") : "",

                    EnumMaintenancePreventiveType.HOURMETER_ENGINE => $"{(ExecutedValue / 60)}",

                    EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL => $"{(ExecutedValue / 60)}",

                    _ => "",
                };
            }
        }

        [BsonIgnore]
        public long DiffValue
        {
            get
            {
                // For every non-DATE type this is the remaining amount in stored units, e.g.
                // EndValue 150,000,000 minus ActualValue 149,500,000 leaves 500,000 meters; a
                // negative result means the target has been passed.
                var diff = EndValue - ActualValue;

                if (Type == EnumMaintenancePreventiveType.DATE)
                {
                    var endDate = new DateTime(EndValue);

                    // For DATE the result becomes seconds from today's midnight to EndValue, not
                    // ticks, and the fractional part is truncated: an EndValue ten days after
                    // today's midnight gives 864,000, and a past date gives a negative number.
                    diff = (long)endDate.Subtract(DateTimeUtil.Now.Date).TotalSeconds;
                }

                return diff;
            }
        }

        [BsonIgnore]
        public string DiffValueFormatted
        {
            get
            {
                switch (Type)
                {
                    // Meters to whole km, truncated toward zero, so 500,000 shows as "500" and
                    // -1,500 as "-1".
                    case EnumMaintenancePreventiveType.KM: return $"{(DiffValue / 1000)}";
                    // DiffValue is in seconds for DATE, so it is wrapped in a TimeSpan before
                    // formatting.
                    case EnumMaintenancePreventiveType.DATE: return $"{DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(DiffValue), true)}";
                    // Minutes to whole hours: 150 shows as "2".
                    case EnumMaintenancePreventiveType.HOURMETER_ENGINE: return $"{(DiffValue / (60))}";
                    case EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL: return $"{(DiffValue / (60))}";
                    // RED_STOP_ALERT and unlisted types land here.
                    default: return "-";
                };
            }
        }

        [BsonIgnore]
        public bool Expired
        {
            get
            {
                // Only OPENED records can expire; e.g. an OPENED KM record with EndValue 100,000
                // and ActualValue 100,000 has DiffValue 0 and counts as expired, while the same
                // values under PENDING do not.
                return Status == EnumMaintenanceStatus.OPENED && DiffValue <= 0;
            }
        }              

        [BsonIgnoreIfNull]
        [Description("RECURRENCE VALUE >>> km = meters | date = month | hour = minutes")]
        public int Repeat { get; set; }


        [BsonIgnoreIfNull]
        [Description("Primeira Data que a notificação foi enviada")]
        public DateTime? NotificationSentTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("Primeiro Odometro em que a notificação foi enviada")]
        public long? NotificationOdometer { get; set; }

        [BsonIgnore]
        [Description("Verify if notification sent")]
        public bool HasNotificationSent
        {
            // A null NotificationOdometer makes the lifted comparison false, so only a set time or
            // an odometer above zero counts; NotificationHourmeter is not consulted.
            get => NotificationSentTime.HasValue || NotificationOdometer > 0;
        }


        [BsonIgnoreIfNull]
        [Description("Primeiro horimetro em que a notificação foi enviada")]
        public long? NotificationHourmeter { get; set; }

        [BsonIgnore]
        public string RepeatName
        {
            get
            {
                // Names the unit of Repeat for display; both hourmeter types share "horas".
                switch (Type)
                {
                    case EnumMaintenancePreventiveType.KM: return "km";
                    case EnumMaintenancePreventiveType.DATE: return "meses";
                    case EnumMaintenancePreventiveType.HOURMETER_ENGINE:
                    case EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL: return "horas";
                    case EnumMaintenancePreventiveType.RED_STOP_ALERT: return string.Empty;
                    // Unmapped types throw, matching TypeFormatted.
                    default: throw new Exception("EnumMaintenanceType not found" + Type.ToString());
                }

            }
        }

        [BsonRequired]
        public List<string> Maintenances { get; set; }

        [BsonIgnore]
        [Obsolete]
        public string MaintenanceFormatted
        {
            // Plain ", " join of the stored names.
            get { return string.Join(", ", Maintenances); }
        }

        [BsonIgnoreIfNull]
        [Obsolete]
        public List<MaintenanceItem> MaintenanceItems { get; set; }

        [BsonIgnore]
        public string MaintenanceItemsExecuted
        {
            get
            {
                // Null items give "" rather than an exception.
                if (MaintenanceItems == null)
                    return "";

                // Names appear in list order, only for items flagged as executed.
                return string.Join(", ", MaintenanceItems.Where(x => x.Executed).Select(p => p.Name));
            }
        }

        [BsonIgnore]
        public string MaintenanceItemsNoExecuted
        {
            get
            {
                if (MaintenanceItems == null)
                    return "";
                // Complement of MaintenanceItemsExecuted, so each item appears in exactly one of
                // the two strings.
                return string.Join(", ", MaintenanceItems.Where(x => !x.Executed).Select(p => p.Name));
            }
        }

        [BsonIgnoreIfNull]
        [Description("Observations")]
        [Obsolete]
        public string Observation { get; set; }

        [BsonIgnoreIfNull]
        public List<MaintenanceCommentData> Comments { get; set; }

        [BsonIgnore]
        public string CommentString
        {
            get
            {
                // Null or empty list gives "".
                if (Comments == null || Comments.Count <= 0)
                    return "";

                // Newest comment first; OrderByDescending is stable, so comments with equal
                // DateTime keep their list order.
                string formatted = string.Join("; ", Comments.OrderByDescending(x => x.DateTime).Select(x => x.Comment));
                // Trim only strips whitespace at the ends of the joined string, not around each
                // comment.
                return formatted.Trim();
            }
        }

        [BsonIgnoreIfNull]
        [Description("Is Provider Maintenance")]
        public string Provider { get; set; }

        [BsonIgnoreIfNull]
        [Description("Is Factory Maintenance")]
        public bool IsFactory { get; set; }

        [BsonIgnoreIfNull]
        [Description("Maintenance Plan Id")]
        public ObjectId MaintenancePlanId { get; set; }

        /// <summary>
        /// Stored and read back as UTC; LocalCreationTime gives the display value.
        /// </summary>
        [BsonRequired]
        [Description("Creation datetime")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get
            {
                // Converted on every read with the fixed zone, never cached.
                return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }


        [BsonIgnoreIfNull]
        [Description("Start pending status")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartPending { get; set; }

        [BsonIgnore]
        public DateTime? LocalStartPending
        {
            get
            {
                // A missing timestamp passes through as null instead of converting the default
                // DateTime.
                if(StartPending == null)
                    return null;

                return DateTimeUtil.ToLocal(StartPending.GetValueOrDefault(), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnoreIfNull]
        [Description("Finished datetime")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? FinishedTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalFinishedTime
        {
            get
            {
                if (FinishedTime == null)
                    return null;

                return DateTimeUtil.ToLocal(FinishedTime.GetValueOrDefault(), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnoreIfNull]
        [Description("Started datetime")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartedTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalStartedTime
        {
            get
            {
                if (StartedTime == null)
                    return null;

                return DateTimeUtil.ToLocal(StartedTime.GetValueOrDefault(), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnoreIfNull]
        [Description("Approval datetime")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ApprovalDate { get; set; }

        [BsonIgnore]
        public DateTime? LocalApprovalDate
        {
            get
            {
                if (ApprovalDate == null)
                    return null;

                return DateTimeUtil.ToLocal(ApprovalDate.GetValueOrDefault(), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnoreIfNull]
        [Description("Rejection datetime")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? RejectionDate { get; set; }

        [BsonIgnore]
        public DateTime? LocalRejectionDate
        {
            get
            {
                if (RejectionDate == null)
                    return null;

                return DateTimeUtil.ToLocal(RejectionDate.GetValueOrDefault(), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnore]
        public int MaintenanceTime
        {
            get
            {
                double time = 0;
                // Both timestamps must be set or the result is 0; e.g. started 08:00 and finished
                // 09:30 gives 5,400 seconds, and a finish before the start gives a negative value.
                if (StartedTime.HasValue && FinishedTime.HasValue)
                    time = (LocalFinishedTime.Value - LocalStartedTime.Value).TotalSeconds;

                // The cast drops fractional seconds.
                return (int)time;
            }
        }

        [BsonIgnoreIfNull]
        [Description("Update date time")]
        public DateTime? UpdateDate { get; set; }

        [BsonIgnoreIfNull]
        [Description("Updated user name")]
        public string UpdateUser { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceCostCenter { get; set; }

        [BsonIgnoreIfNull]
        public string ProcessId { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }

        [BsonIgnoreIfNull]
        [Description("Notificado via WhatsApp")]
        public bool WhatsAppNotified { get; set; }

        [BsonIgnoreIfNull]
        public string ServiceOrderNumber { get; set; }
    }
}
