/*
 * Maps a reconstructed position sample, keyed by device and sequence number. Every measured value
 * is optional and is omitted from the document when null, so readers must handle missing
 * coordinates, heading, altitude, speed or time.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    [BsonIgnoreExtraElements]
    public class DeviceMessageReconstruction
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        [BsonRequired]
        public uint SequenceNumber { get; set; }

        [BsonIgnoreIfNull]
        public double? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public double? Longitude { get; set; }

        [BsonIgnoreIfNull]
        public int? Heading { get; set; }

        [BsonIgnoreIfNull]
        public double? Altitude { get; set; }

        [BsonIgnoreIfNull]
        public float? Speed { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? SampleDateTime { get; set; }

        /// <summary>
        /// Converts the UTC sample time with the machine's local time zone, unlike the fixed zone
        /// used elsewhere here; null stays null.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalSampleDateTime => SampleDateTime?.ToLocalTime();
    }
}
