/*
 * Holds one user's WhatsApp contact as a MongoDB document. It carries the embedded phone numbers,
 * the validation-code state, what was last sent and received, which message kinds and report
 * periodicity apply, and the last delivery error.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class WhatsAppContact
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public string UserName { get; set; }
        [BsonRequired]
        public string CompanyName { get; set; }
        /// <summary>
        /// Phone numbers are embedded as subdocuments, each with its own _id from BsonId, so
        /// numbers in the list stay distinguishable even if two hold the same digits.
        /// </summary>
        [BsonRequired]
        public List<PhoneNumber> PhoneNumbers { get; set; }
        [BsonIgnoreIfNull]
        public List<string> DevicesIds { get; set; }
        [BsonRequired]
        public bool IsContactValidated { get; set; }
        [BsonRequired]
        public string CodeToValidate { get; set; }
        [BsonRequired]
        public bool CodeWasSent { get; set; }
        [BsonIgnoreIfNull]
        public EnumTypeWhatsAppContact Type { get; set; }
        [BsonIgnoreIfNull]
        public DateTime? LastSentDate { get; set; }
        /// <summary>
        /// LastSentType is required even though LastSentDate may be null, so a contact that has
        /// never been sent anything still stores a LastSentType value.
        /// </summary>
        [BsonRequired]
        public EnumLastSentType LastSentType { get; set; }
        [BsonIgnoreIfNull]
        public string LastMessageReceived { get; set; }
        [BsonIgnoreIfNull]
        public DateTime? LastMessageReceivedDate { get; set; }
        /// <summary>
        /// Bool and ObjectId members can never be null, so BsonIgnoreIfNull never omits them and
        /// they are always written.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool ReceiveReportMessages { get; set; }
        [BsonIgnoreIfNull]
        public bool ReceiveMaintenanceMessages { get; set; }
        [BsonIgnoreIfNull]
        public bool ReceiveAlertsMessages { get; set; }
        [BsonIgnoreIfNull]
        public EnumReportPeriodicity ReportPeriodicity { get; set; }
        [BsonIgnoreIfNull]
        public DateTime? LastReportRequestDate { get; set; }
        [BsonIgnoreIfNull]
        public DateTime? LastReportSentDate { get; set; }
        [BsonIgnoreIfNull]
        public bool ReceiveReportToday { get; set; }
        [BsonIgnoreIfNull]
        public EnumReplyMenuType ReplyMenuType { get; set; }
        [BsonIgnoreIfNull]
        public bool IsLastMessageProcessed { get; set; }
        [BsonIgnoreIfNull]
        public string LastCommunicatedPhoneNumber { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId EditedByUserId { get; set; }
        [BsonIgnoreIfNull]
        public ErrorWhatsApp MessageError { get; set; }
    }
    public class PhoneNumber
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public string Number { get; set; }
    }

    /// <summary>
    /// ErrorWhatsApp has no attributes, so under default conventions code and message are stored
    /// under those lowercase names. Its DateTime gets the driver's default handling rather than an
    /// explicit UTC option.
    /// </summary>
    public class ErrorWhatsApp 
    {
        public int code { get; set; }
        public string message { get; set; }
        public DateTime DateTime { get; set; }
        public EnumLastSentType SentType { get; set; }
    }
}
