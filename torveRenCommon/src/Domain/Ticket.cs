/*
 * Ticket is a MongoDB document for a support ticket: each linked user, device, branch, type and
 * subject is kept as an ObjectId beside a copied display name. BsonRequired fields make
 * deserialization throw when the element is missing. Times are stored as UTC and exposed through
 * BsonIgnore Local* properties that call ToLocal for the South America standard time zone.
 * HasExpired, IsNearToExpire and TotalInProgress read the clock on every access, so their values
 * change without any write.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class Ticket
    {
        [BsonId]
        public ObjectId ID { get; set; }

        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonIgnoreIfNull]
        public ObjectId? EmailId { get; set; }

        [BsonRequired]
        public ObjectId ID_User { get; set; }

        [BsonIgnoreIfNull]
        public string UserName { get; set; }

        // Pode ser nulo quando o ticket é criado por um cliente (web)
        [BsonIgnoreIfNull]
        public ObjectId? DeviceId { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        [BsonIgnoreIfNull]
        public string DevicePlate { get; set; }

        // Pode ser nulo quando o ticket é criado por um cliente (web)
        [BsonIgnoreIfNull]
        public ObjectId? BranchId { get; set; }

        [BsonIgnoreIfNull]
        public string BranchName { get; set; }

        // Uso interno - indica se o usuário do ticket é o proprietario do device
        [BsonIgnore]
        public bool IsOwner { get; set; }

        [BsonRequired]
        public ObjectId ID_Creator { get; set; }
 
        [BsonIgnoreIfNull]
        public string CreatorName { get; set; }

        /// <summary>
        /// ID_Updater is nullable yet BsonRequired, so stored documents must contain the element
        /// even when its value is null.
        /// </summary>
        [BsonRequired]
        public ObjectId? ID_Updater { get; set; }

        [BsonIgnoreIfNull]
        public string UpdaterName { get; set; }

        // Indica se o usuário respondeu a qualquer mensagem no ticket
        // Deve ser utilizado para o status de 'Aguardando intervenção do usuário'
        [BsonIgnoreIfNull]
        public bool UserReplied { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? ID_Responsible { get; set; }

        [BsonIgnoreIfNull]
        public string ResponsibleName { get; set; }

        [BsonIgnoreIfNull]
        [System.ComponentModel.Description("Time in minutes")]
        public int MaxTimeToClose { get; set; }

        [BsonIgnoreIfNull]
        [System.ComponentModel.Description("Time in minutes")]
        public int MaxTimeToAnswer { get; set; }

        [BsonIgnoreIfNull]
        public int Rating { get; set; }

        [BsonIgnoreIfNull]
        public Dictionary<string, string> Watchers { get; set; }

        [BsonIgnoreIfNull]
        public string Title { get; set; }

        [BsonIgnoreIfNull]
        public bool IsPublic { get; set; }

        [BsonIgnoreIfNull]
        public bool IsFromApi { get; set; }

        [BsonRequired]
        public ObjectId ID_Type { get; set; }

        [BsonRequired]
        public string TypeName { get; set; }

        [BsonRequired]
        public ObjectId ID_Subject { get; set; }

        [BsonRequired]
        public string SubjectName { get; set; }

        [BsonIgnoreIfNull]
        public string SubjectComplement { get; set; }

        [BsonRequired]
        public string ProtocolNumber { get; set; }

        [BsonRequired]
        public string Message { get; set; }

        /// <summary>
        /// No initializer is present, so when the element is absent Comments stays null and readers
        /// must null-check it before iterating.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<TicketCommentData> Comments { get; set; }

        [BsonRequired]
        public bool IsOpen { get; set; }

        [BsonIgnoreIfNull]
        public bool IsReminderAlertSent { get; set; }

        [BsonIgnoreIfNull]
        public TicketDeviceDiagnosticData DeviceDiagnostic { get; set; }

        /// <summary>
        /// Any use of this Obsolete property raises a warning, but it stays mapped, so documents
        /// that contain it still deserialize.
        /// </summary>
        [Obsolete("See DeviceDiagnostic property")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonIgnoreIfNull]
        public DateTime? LastTimePosition { get; set; }

        [Obsolete("See DeviceDiagnostic property")]
        [BsonIgnore]
        public DateTime? LocalLastTimePosition => LastTimePosition?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReminderTime { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// True only for an open ticket whose ReminderTime is set and already before
        /// DateTimeUtil.UtcNow; for example, a reminder at 10:00 UTC with the clock at 10:01 and
        /// IsOpen true gives true.
        /// </summary>
        [BsonIgnore]
        public bool HasExpired =>
            IsOpen && ReminderTime.HasValue && ReminderTime.Value < DateTimeUtil.UtcNow;

        /// <summary>
        /// Covers the 24 hours before ReminderTime, with both ends excluded; for a reminder at
        /// 10:00, a clock at 09:00 that day gives true, 09:00 the day before gives false, and 10:30
        /// gives false, where HasExpired applies.
        /// </summary>
        [BsonIgnore]
        public bool IsNearToExpire =>
            IsOpen && ReminderTime.HasValue && ReminderTime.Value.AddHours(-24) < DateTimeUtil.UtcNow && ReminderTime.Value > DateTimeUtil.UtcNow;

        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public DateTime? LocalUpdateTime => UpdateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// An open ticket measures from LocalCreationTime to DateTimeUtil.Now, and a closed one
        /// measures to its local UpdateTime; a closed ticket with no UpdateTime falls back to
        /// LocalCreationTime, which gives a zero span. For example, created 08:00 and updated 11:30
        /// gives 3h30m before GetFormattedTimeSpan.
        /// </summary>
        [BsonIgnore]
        public string TotalInProgress => 
            (IsOpen ? DateTimeUtil.Now : UpdateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) ?? LocalCreationTime).Subtract(LocalCreationTime).GetFormattedTimeSpan();

        [BsonIgnore]
        public DateTime? LocalReminderTime => ReminderTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
