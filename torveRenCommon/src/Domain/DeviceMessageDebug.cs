/*
 * Extends DeviceMessage with a last-update time that must be present when a document is read, plus
 * a local-time view computed from it on each access and never stored.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceMessageDebug : DeviceMessage
    {
        [BsonRequired]
        public DateTime LastUpdateDateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalLastUpdateDateTime
        {
            get
            {
                return DateTimeUtil.ToLocal(LastUpdateDateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }
    }
}
