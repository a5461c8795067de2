/*
 * MongoDB document for a passenger registered under a UserId. It holds a required Document plus an
 * optional name, enrolment, RFID card number, telephone, email, active flag and UTC creation time.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class Passenger
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        /// <summary>
        /// String fields marked BsonIgnoreIfNull are omitted from the stored document when null;
        /// Document, by contrast, is required.
        /// </summary>
        [BsonIgnoreIfNull]
        public string Name { get; set; }
        [BsonRequired]
        public string Document { get; set; }
        [BsonIgnoreIfNull]
        public string Enrolment { get; set; }
        [BsonIgnoreIfNull]
        public string RfidCardNumber { get; set; }
        [BsonIgnoreIfNull]
        public bool IsActive { get; set; }
        [BsonIgnoreIfNull]
        public string Telephone { get; set; }
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        [BsonIgnoreIfNull]
        public string Email { get; set; }
    }
}
