/*
 * Records the driver tied to a device message: an optional id, code, name and first ignition time.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class DeviceMessageDriver
    {
        [BsonIgnoreIfNull]
        public ObjectId? Id { get; set; }

        [BsonIgnoreIfNull]
        public string Code { get; set; }

        [BsonIgnoreIfNull]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? FirstIgnitionOnTime { get; set; }

        /// <summary>
        /// TrueDriver is a plain bool, so it is always stored, false included.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool TrueDriver { get; set; }
    }
}
