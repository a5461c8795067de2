/*
 * MongoDB document that stores one CommandPacket under its own ObjectId key.
 */
using _torveRen.Common.Tracking;
using _torveRen.Common.Tracking.Command;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class CommandHistory
    {
        [BsonId] public ObjectId Id { get; set; }

        /// <summary>
        /// BsonRequired makes deserialization fail when a stored record lacks this element.
        /// </summary>
        [BsonRequired] public CommandPacket CommandPacket { get; set; }
    }
}
