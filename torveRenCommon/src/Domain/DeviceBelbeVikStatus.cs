/*
 * Holds a status snapshot of update time, speed and coordinates, with a local time derived from
 * the stored UTC value.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class DeviceBelbeVikStatus
    {
        #region [ Properties ]
        [BsonIgnoreIfNull]
        public DateTime UpdateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalUpdateTime
        {
            // Converted from UpdateTime on each read and never persisted.
            get { return DateTimeUtil.ToLocal(this.UpdateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        [BsonIgnoreIfNull]
        public double Speed { get; set; }

        [BsonIgnoreIfNull]
        public double Latitude { get; set; }

        [BsonIgnoreIfNull]
        public double Longitude { get; set; }
        #endregion
    }
}
