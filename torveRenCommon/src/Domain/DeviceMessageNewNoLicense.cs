/*
 * Maps a stored device message document that has no license data. It holds identifiers, sequence
 * number, transmission reason, alert, area, flag, GPS, location and a UTC position time. Members
 * marked BsonIgnore are computed each time they are read and are never persisted. They give a
 * readable reason text and local-time views of the position and insertion times.
 */
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Maps;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
namespace _torveRen.Common.Domain
{
    [BsonIgnoreExtraElements]
    public class DeviceMessageNewNoLicense {

        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }



        [BsonIgnoreIfNull]
        public uint SequenceNumber { get; set; }

        [BsonRequired]
        public TransmissionReason TransmissionReason { get; set; }

        /// <summary>
        /// Computed from the enum's description on every read, so changing that description changes
        /// this text without touching stored data.
        /// </summary>
        [BsonIgnore]
        public string TransmissionReasonName => TransmissionReason.GetDescription();

        [BsonIgnoreIfNull]
        public EnumAlertTypes? Alert { get; set; }

        [BsonIgnoreIfNull]
        public DeviceMessageNew.AreaData Area { get; set; }

        [BsonRequired]
        public DeviceMessageNew.FlagData Flag { get; set; }

        [BsonRequired]
        public DeviceMessageNew.GpsData Gps { get; set; }

        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }

        /// <summary>
        /// Stored and read back as UTC; the local-time properties below convert from this value.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PositionDateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalPositionDateTime => PositionDateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);


        /// <summary>
        /// Insertion time comes from the timestamp inside the ObjectId Id, which has one-second
        /// resolution. It only means something once Id has been assigned.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalInsertionDateTime => Id.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);


    }
}
