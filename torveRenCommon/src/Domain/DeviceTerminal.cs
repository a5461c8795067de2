/*
 * Records one command sent to a device by a user, together with the device's answer, as a MongoDB
 * document that is also serialized to JSON with ObjectIdConverter on its ids. The request side and
 * the answer side each carry their own text, EnumTerminalStatus and UTC timestamp.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class DeviceTerminal
    {
        #region Public Properties

        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        [BsonIgnoreIfNull]
        public string UserName { get; set; }

        [BsonRequired]
        public int CommandId { get; set; }

        /// <summary>
        /// BsonRequired makes deserialization fail when this element is missing from a stored
        /// document, unlike the nullable timestamps below, which are left out of the document while
        /// null.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime TerminalCreationDateTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? RequestDateTime { get; set; }

        [BsonRequired]
        public string Requisition { get; set; }

        [BsonRequired]
        public EnumTerminalStatus RequisitionStatus { get; set; }

        [BsonRequired]
        public bool Queued { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? AnswerDateTime { get; set; }

        [BsonIgnoreIfNull]
        public string Answer { get; set; }

        [BsonRequired]
        public EnumTerminalStatus AnswerStatus { get; set; }

        [BsonIgnoreIfNull]
        public bool isCabinAlertEnabled { get; set; }

        #endregion
    }
}
