/*
 * MongoDB document for one passenger reading taken by a device. It holds the passenger matched by
 * Document or RFID card, the device and the driver, the position and insertion times in UTC, and
 * copies of the device and passenger names.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class PassengerRecord
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId DeviceId { get; set; }
        /// <summary>
        /// UserId and DriverId are nullable yet marked BsonRequired, so the element must be present
        /// when a document is read, even if it holds null.
        /// </summary>
        [BsonRequired]
        public ObjectId? UserId { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId PassengerId { get; set; }
        [BsonRequired]
        public ObjectId? DriverId { get; set; }
        [BsonIgnoreIfNull]
        public string Document { get; set; }
        [BsonIgnoreIfNull]
        public string RfidCardNumber { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PositionDateTime { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime InsertionDateTime { get; set; }
        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }
        [BsonIgnoreIfNull]
        public string PassengerName { get; set; }
        /// <summary>
        /// Only the insertion time has a local-time companion; PositionDateTime has none.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalInsertionDateTime { get { return InsertionDateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
    }
}
