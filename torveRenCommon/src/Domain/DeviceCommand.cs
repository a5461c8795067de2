/*
 * Describes one command sent to a device and saved as a MongoDB document. Members marked
 * BsonIgnore are never written: they are computed on read or filled in at runtime. The three Local
 * time properties convert the stored UTC values with DateTimeUtil.ToLocal, always in the South
 * America standard time zone. StatusString turns Status into its enum description, and ToString
 * joins it with the local creation time into the Portuguese summary line.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Tracking.Command;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceCommand
    {
        /// <summary>
        /// Maps to the document's _id.
        /// </summary>
        [BsonId]
        public ObjectId ID { get; set; }

        /// <summary>
        /// Stored as its number, as DeviceCommandProxy queries it.
        /// </summary>
        [BsonRequired]
        public EnumManufacturer Manufacturer { get; set; }
        /// <summary>
        /// Left out of the document when no user is set.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId? UserId { get; set; }
        /// <summary>
        /// Note: Only exist for M2.
        /// </summary>
        [BsonRequired]
        public string CommandId { get; set; }
        [BsonRequired]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Depends on what kind of command
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Protocol { get; set; }
        /// <summary>
        /// BsonRequired makes reading a stored document fail if this element is absent, so even a
        /// zero count is written.
        /// </summary>
        [BsonRequired]
        public long Attempts { get; set; }
        /// <summary>
        /// Command parameters
        /// </summary>
        [BsonIgnoreIfNull]
        public string Parameters { get; set; }

        /// <summary>
        /// E_ALA = 0, E_ACK = 1, E_NAK = 2, E_PAK = 3;
        /// </summary>
        [BsonRequired]
        public EnumCommandStatus Status { get; set; }
        [BsonIgnoreIfNull]
        public string Xml { get; set; }
        [BsonIgnore]
        public string StatusString
        {
            // Computed from Status on every read, so it always matches the current Status and is
            // never stored.
            get
            {
                return EnumExtention.GetDescription(Status);
            }

        }
        [BsonIgnoreIfNull]
        public bool IsWaitingToProcessed { get; set; }
        /// <summary>
        /// Note: Only exist for M2.
        /// </summary>
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime LastRetryTime { get; set; }
        /// <summary>
        /// Recomputed from LastRetryTime on each read, always in the fixed South America zone,
        /// whatever the device's location.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalLastRetryTime
        {
            get { return DateTimeUtil.ToLocal(LastRetryTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }
        /// <summary>
        /// UTC
        /// </summary>
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime UpdateTime { get; set; }
        /// <summary>
        /// Same conversion as LocalLastRetryTime, applied to UpdateTime.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalUpdateTime
        {
            get { return DateTimeUtil.ToLocal(UpdateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Used by ToString, so the summary line shows South America local time, not UTC.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get { return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }
        [BsonIgnore]
        public string UserName { get; set; }
        /// <summary>
        /// The command packet, embedded in the same document and left out when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public CommandPacket Packet { get; set; }

        /// <summary>
        /// The "g" format gives the short date and short time of the current culture, followed by
        /// the quoted status description.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Enviado em {0:g} e seu status é '{1}'", LocalCreationTime, StatusString);
        }

        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool? IsFirmwareUpdate { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool? IsFirmwareApp { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool? DoNeedTabletConfirmation { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public int? FragmentNumber { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public int? FragmentCount { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool? IsForTabletRs232 { get; set; }
    }
}
