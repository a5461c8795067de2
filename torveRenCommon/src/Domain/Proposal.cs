/*
 * MongoDB record of a proposal sent with contact details, an attached file and an optional list of
 * device products. Status is kept as a plain int and compared against EnumProposalStatus through
 * ToInt. Every stored timestamp is UTC, and each has an unpersisted Local counterpart converted
 * with ToLocal for E_SOUTH_AMERICA_STANDARD_TIME.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class Proposal
    {
        [BsonId]
        public ObjectId ID { get; set; }

        /// <summary>
        /// Text form of ID, computed on read and not stored.
        /// </summary>
        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonRequired]
        public ObjectId ID_User { get; set; }

        [BsonRequired]
        public ObjectId ID_File { get; set; }

        [BsonRequired]
        public string Email { get; set; }

        [BsonRequired]
        public string Telephone { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Subject { get; set; }

        [BsonRequired]
        public string Message { get; set; }

        [BsonIgnoreIfNull]
        public List<DeviceProposalData> Products { get; set; }

        [BsonRequired]
        public string FileName { get; set; }

        [BsonRequired]
        public string Extension { get; set; }

        [BsonRequired]
        public string Comment { get; set; }

        /// <summary>
        /// Integer status: code that tests it must convert the enum with ToInt, as HasExpired does.
        /// </summary>
        [BsonRequired]
        public int Status { get; set; }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime ReminderTime { get; set; }

        [BsonIgnore]
        public DateTime LocalReminderTime => ReminderTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Two conditions both apply: status equals SUBMITTED and the UTC reminder time is earlier
        /// than DateTimeUtil.UtcNow. Any other status is never expired, however old the reminder.
        /// Because both sides are UTC they compare directly.
        /// </summary>
        [BsonIgnore]
        public bool HasExpired => Status == EnumProposalStatus.SUBMITTED.ToInt() &&
                                  ReminderTime < DateTimeUtil.UtcNow;

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// Null-conditional, so this stays null while UpdateTime is unset. LocalCloseTime behaves
        /// the same for CloseTime.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalUpdateTime => UpdateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CloseTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalCloseTime => CloseTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
