/*
 * Represents an email stored in MongoDB together with its delivery state: the message, a priority,
 * a status, an attempt counter, an optional next try time, and the IP and time of each recorded
 * visitor. Enums are stored by name and dates as UTC. The [BsonIgnore] members derive display
 * values, namely the status label and local times, without being persisted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Mail;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class OutgoingEmail
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId Id { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId UserId { get; set; }

    [BsonRequired]
    public EmailMessage Mail { get; set; }

    /// <summary>
    /// Stored as the member name, so renaming an enum member makes existing documents fail to load,
    /// while reordering members does not affect them.
    /// </summary>
    [BsonRequired]
    [BsonRepresentation(BsonType.String)]
    public EmailPriority Priority { get; set; }

    [BsonRequired]
    [BsonRepresentation(BsonType.String)]
    public EmailStatus Status { get; set; }

    /// <summary>
    /// Passes Status to GetDescription. Each EmailStatus member carries a Description attribute
    /// holding its label.
    /// </summary>
    [BsonIgnore]
    public string StatusString { get { return this.Status.GetDescription(); } }

    [BsonRequired]
    public int Attempts { get; set; }

    /// <summary>
    /// Required on load, and no initializer exists, so a new instance holds null here until it is
    /// set.
    /// </summary>
    [BsonRequired]
    public List<EmailVisitor> Visitors { get; set; }

    /// <summary>
    /// Omitted from the stored document while null.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? NextTryTime { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime UpdateTime { get; set; }

    [BsonIgnore]
    public DateTime LocalUpdateTime { get { return this.UpdateTime.ToLocal(); } }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnore]
    public DateTime LocalCreationTime { get { return this.CreationTime.ToLocal(); } }

    public enum EmailStatus
    {
        [Description("Na fila")]
        ToBeSent,
        [Description("Enviando")]
        Sending,
        [Description("Cancelado")]
        Cancelled,
        [Description("Erro")]
        Error,
        [Description("Falou")]
        Failed,
        [Description("Enviado")]
        Sent,
        [Description("Enviado com reclamação")]
        Complaint
    }

    public enum EmailPriority { Low, Medium, High }

    public class EmailMessage
    {
        /// <summary>
        /// Starts the four lists empty so callers can Add without null checks. AlternateViews is
        /// left null and is therefore omitted when stored.
        /// </summary>
        public EmailMessage()
        {
            Cc = new List<string>();
            Bcc = new List<string>();
            ReplyTo = new List<string>();
            Attachments = new List<EmailAttachment>();
        }

        [BsonRequired]
        public string From { get; set; }
        [BsonRequired]
        public string To { get; set; }
        [BsonIgnoreIfNull]
        public List<string> ReplyTo { get; set; }
        [BsonIgnoreIfNull]
        public List<string> Cc { get; set; }
        [BsonIgnoreIfNull]
        public List<string> Bcc { get; set; }
        [BsonRequired]
        public string Subject { get; set; }
        [BsonRequired]
        public string Body { get; set; }
        [BsonIgnoreIfNull]
        public List<EmailAttachment> Attachments { get; set; }
        [BsonIgnoreIfNull]
        public List<AlternateView> AlternateViews { get; set; }

        /// <summary>
        /// Nullable so the flag is omitted from the document unless set, like FenceAlertDeviceId
        /// below.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsFenceAlert { get; set; }
        [BsonIgnoreIfNull]
        public string FenceAlertDeviceId { get; set; }

        public class EmailAttachment
        {
            public string Name { get; set; }
            public string MimeType { get; set; }
            /// <summary>
            /// The raw bytes are stored inside the email document itself.
            /// </summary>
            public Byte[] Content { get; set; }
        }
    }

    public class EmailVisitor
    {
        [BsonRequired]
        public string Ip { get; set; }

        /// <summary>
        /// Set together with Ip for each visit and read back as UTC.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }
    }
}
