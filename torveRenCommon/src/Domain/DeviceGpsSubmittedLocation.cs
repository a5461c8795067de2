/*
 * Stores a submitted position's coordinates and UTC time as a MongoDB document, linked to its
 * DeviceGps record through DeviceGpsId and optionally to the device report through MemoryIndex.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using _torveRen.Common.Domain;
using System;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceGpsSubmittedLocation
    {
        [BsonIdAttribute]
        public MongoDB.Bson.ObjectId Id { get; set; }

        /// <summary>
        /// ObjectId is a value type and is never null, so this field is always written, even when
        /// it is ObjectId.Empty.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId DeviceId { get; set; }

        /// <summary>
        /// Correspond with DeviceGpsSubmittedId
        /// </summary>
        [BsonRequired]
        public ObjectId DeviceGpsId { get; set; }

        /// <summary>
        /// Correspondent report memory index
        /// </summary>
        [BsonIgnoreIfNull]
        public long? MemoryIndex { get; set; }

        [BsonIgnoreIfNull]
        public bool IsLastTracking { get; set; }

        [BsonRequired]
        public double Latitude { get; set; }
        [BsonRequired]
        public double Longitude { get; set; }

        /// <summary>
        /// Stored and read back as UTC.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
