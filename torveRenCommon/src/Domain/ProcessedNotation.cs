/*
 * Stores one processed notation for a device: the transmission reason, flag, driver and telemetry
 * with position and notation, placed in time by the position time, the next position time and the
 * processing interval. The static imports bring the nested types used here, such as
 * TransmissionReason and Notation, into scope. Other fields hold the goal value as text and in
 * seconds, a difference, whether processing finished, and state for the cab app disconnected
 * alert.
 */
using static _torveRen.Common.Enumerator.Telemetry;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using static _torveRen.Common.Domain.DeviceMessageNew;

namespace _torveRen.Common.Domain
{
    public class ProcessedNotation
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonId]
        public ObjectId Id { get; set; }
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonRequired]
        public ObjectId DeviceId { get; set; }
        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }
        [BsonRequired]
        public TransmissionReason TransmissionReason { get; set; }
        [BsonRequired]
        public FlagData Flag { get; set; }
        [BsonIgnoreIfNull]
        public DriverData Driver { get; set; }
        [BsonRequired]
        public NotationTelemetryData Telemetry { get; set; }
        /// <summary>
        /// All four timestamps are read back as UTC.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PositionDateTime { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime NextPositionDateTime { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime ProcessingIntervalStart { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime ProcessingIntervalEnd { get; set; }
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonIgnoreIfNull]
        public ObjectId ID_User { get; set; }
        [BsonIgnoreIfNull]
        public string NotationGoalValue { get; set; }
        /// <summary>
        /// The same goal as a count of seconds; it stays out of the document while null.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? NotationGoalValueInSeconds { get; set; }
        [BsonIgnoreIfNull]
        public double Diff { get; set; }
        [BsonRequired]
        public bool ProcessingFinished { get; set; }
        [BsonIgnoreIfNull]
        public bool TrimmedNotation { get; set; }
        [BsonIgnoreIfNull]
        public bool? WasReplacedFromPrevious { get; set; }
        /// <summary>
        /// These three nullable fields hold the cab app disconnected alert state and are written
        /// only after they are set.
        /// </summary>
        [BsonIgnoreIfNull]
        public TransmissionReason? CabAppDisconnectedAlertLastTransmissionReason { get; set; }
        [BsonIgnoreIfNull]
        public int? CabAppDisconnectedAlertQualifiedStateChangesCount { get; set; }
        [BsonIgnoreIfNull]
        public bool? CabAppDisconnectedAlertAlreadyGenerated { get; set; }

    }
    /// <summary>
    /// Holds the position and notation of one reading; all three fields must be present on read.
    /// </summary>
    public class NotationTelemetryData
    {
        [BsonRequired]
        public double Latitude { get; set; }
        [BsonRequired]    
        public Notation Notation { get; set; }
        [BsonRequired]
        public double Longitude { get; set; }

    }
}
