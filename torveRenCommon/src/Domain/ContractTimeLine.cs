using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Domain ContractTimeLine.Class
    /// </summary>
    public class ContractTimeLine{
        /// <summary>
        /// UserId of the timeline
        /// </summary>
        [BsonRequired]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// User name who created the timeline
        /// </summary>
        [BsonRequired]
        public string UserName { get; set; }

        /// <summary>
        /// Description of the timeline
        /// </summary>
        [BsonRequired]
        public string Description { get; set; }

        /// <summary>
        /// DateTime of the timeline
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Integration-ignore - DateTime of the timeline Local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime { get => DateTimeUtil.ToLocal( DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME ); }
    }
}
