/*
 * Records a device's position, motion and blocked state at a UTC timestamp and derives a local
 * time-of-day index from it.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Utilities;
using _torveRen.Common.Data.General;

namespace _torveRen.Common.Domain
{
    public class DeviceDirection
    {
        [BsonIgnoreIfNull]
        public string DeviceId { get; set; }

        public PointData Point { get; set; }
        public bool IsMoving { get; set; }
        public bool IsBlocked { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime { get { return CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        
        /// <summary>
        /// Minutes since midnight of the same local day, with fractions kept; for example, local
        /// 14:30:30 gives 870.5.
        /// </summary>
        [BsonIgnore]
        public double Index 
        { 
            get
            {
                var ldt = LocalCreationTime;
                var date = new DateTime(LocalCreationTime.Year, LocalCreationTime.Month, LocalCreationTime.Day);
                return ldt.Subtract(date).TotalMinutes;
            }
            
        }
    }
}
