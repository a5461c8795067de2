/*
 * Holds one device command as it is stored in MongoDB and published to the queue. It carries the
 * raw header and content bytes plus the routing, status and audit fields a protocol fills in. The
 * three BsonIgnore name properties are derived on each read and are never persisted.
 */
using System;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Tracking.Command
{
    [Serializable]
    public class CommandPacket
    {
        public int Retries { get; set; }

        public long Tag { get; set; }

        public CommandType Type { get; set; }

        [BsonIgnore]
        public string TypeName => Type.GetDescription();

        public CommandRoute Route { get; set; }

        [BsonIgnore]
        public string RouteName => Enum.GetName(typeof(CommandRoute), Route);

        public DateTime CreationDateTime { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        public byte[] Header { get; set; }

        public byte[] Content { get; set; }

        public EnumManufacturer Manufacturer { get; set; }

        public EnumCommandStatus Status { get; set; }

        [BsonIgnore]
        public string StatusName => Status.GetDescription();

        public string Provider { get; set; }

        public string UserId { get; set; }

        public string Ticket { get; set; }

        public string SerialNumber { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// Declared as long, although CommandProtocol.SetCommand only ever writes a uint into it.
        /// </summary>
        public long Value { get; set; }

        public string Parameter { get; set; }

        public bool BySMS { get; set; }

        public string Description { get; set; }

        public string Source { get; set; }

        public CommandPacket()
        {

        }
    }
}
