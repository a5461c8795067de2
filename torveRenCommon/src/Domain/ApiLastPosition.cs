/*
 * Maps a MongoDB document that links a token, a device and a GPS record to the UTC time it was
 * last updated.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class ApiLastPosition
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId Token { get; set; }  

        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        [BsonRequired]
        public ObjectId DeviceGpsId { get; set; }

        /// <summary>
        /// Values read back from storage carry the UTC kind.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime UpdateTime { get; set; }
    }
}
