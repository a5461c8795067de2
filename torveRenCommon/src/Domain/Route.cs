/*
 * Describes a named route tied to one user and one device. It holds a list of points, an active
 * flag, an integer status, and UTC timestamps for creation and the last route time.
 */
using _torveRen.Common.Data.General;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class Route
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        [BsonRequired]
        public string Name { get; set; }
        
        [BsonIgnoreIfNull]
        public string Description { get; set; }

        /// <summary>
        /// Required, so every stored route must carry its point list, which is kept as a BSON array
        /// in stored order.
        /// </summary>
        [BsonRequired]
        public List<PointData> Points { get; set; }

        [BsonRequired]
        public bool IsActive { get; set; }

        [BsonRequired]
        public int Status { get; set; }

        /// <summary>
        /// Both timestamps are required and are stored as UTC.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime LastRouteTime { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
