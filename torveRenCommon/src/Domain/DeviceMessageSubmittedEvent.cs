/*
 * Models a processed device event stored in MongoDB. It holds the source message and device ids,
 * GPS, driver, telemetry, flag, network and info sections, the list of transmission reasons, and
 * optional areas and location. Members marked BsonIgnore carry working state that is never
 * persisted, such as event log types, a custom message, and change or error markers.
 * LastValidDriverCode records the most recent driver identifier with its UTC time. The comparer
 * treats two events as equal when they share DeviceMessageId, so hash-based sets or Distinct keep
 * one event per source message.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using Newtonsoft.Json;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    [BsonIgnoreExtraElements]
    public class DeviceMessageSubmittedEvent
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId DeviceMessageId { get; set; }

        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        [BsonRequired]
        public DeviceMessageGps Gps { get; set; }

        [BsonIgnoreIfNull]
        public DeviceMessageDriver Driver { get; set; }

        [BsonIgnoreIfNull]
        public DeviceMessageTelemetry Telemetry { get; set; }

        [BsonIgnoreIfNull]
        public DeviceMessageFlag Flag { get; set; }

        [BsonIgnoreIfNull]
        public uint? SequenceNumber { get; set; }

        /// <summary>
        /// Holds every transmission reason attached to this event rather than a single reason.
        /// </summary>
        [BsonRequired]
        public List<TransmissionReason> Events { get; set; }

        [BsonRequired]
        public DeviceMessageInfo Info { get; set; }

        [BsonRequired]
        public DeviceMessageNetwork Network { get; set; }

        [BsonIgnoreIfNull]
        public DeviceMessageMacro Macro { get; set; }

        [BsonIgnoreIfNull]
        public List<DeviceMessageArea> Areas { get; set; }

        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }

        [BsonIgnoreIfNull]
        public bool CanChange { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PositionDateTime { get; set; }

        /// <summary>
        /// Local view of PositionDateTime in a fixed time zone, computed on read.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => PositionDateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public List<EnumEventLogType> EventsLog { get; set; }

        [BsonIgnore]
        public string CustomMessage { get; set; }

        [BsonIgnore]
        public bool SpeedChange { get; set; } = false;


        [BsonIgnore]
        public bool DriverCodeUpdated { get; set; }

        [BsonIgnoreIfNull]
        public LastValidDriverCode LastValidDriver { get; set; }

        [BsonIgnoreIfNull]
        public int MaxSpeedBySystem { get; set; }

        [BsonIgnore]
        public bool Error { get; set; } = false;
    }

    [BsonIgnoreExtraElements]
    public class LastValidDriverCode
    {
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull]
        public string IButton { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId DriverId { get; set; }
    }

    public class DeviceMessageSubmittedEventComparer : EqualityComparer<DeviceMessageSubmittedEvent>
    {
        public override bool Equals(DeviceMessageSubmittedEvent x, DeviceMessageSubmittedEvent y)
        {
            // Equality uses only the source message id. Two null events compare equal, while a
            // null event and a non-null event do not.
            var first = x?.DeviceMessageId;
            var second = y?.DeviceMessageId;
            return first == second;
        }

        public override int GetHashCode(DeviceMessageSubmittedEvent x)
        {
            // Consistent with Equals: a non-null event's hash depends only on DeviceMessageId, and
            // null hashes to 0.
            return x is null ? 0 : x.DeviceMessageId.GetHashCode();
        }
    }
}
