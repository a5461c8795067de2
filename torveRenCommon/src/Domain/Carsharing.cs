/*
 * A car-sharing booking stored in MongoDB, tying a user, a device and a driver together by
 * ObjectId with a status and a start/end window kept in UTC. Properties marked BsonIgnore are
 * never written to the document: status name, local times, device details and passenger names. The
 * status name and local times are computed on each read. The device details and passenger names
 * are plain settable properties that stay null unless code sets them after loading.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain {
    public class Carsharing {

        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public ObjectId DeviceId { get; set; }
        [BsonRequired]
        public ObjectId DriverId { get; set; }
        [BsonRequired]
        public EnumCarsharingStatus Status { get; set; }
        [BsonIgnore]
        public string StatusName => Status.GetDescription();

        [BsonIgnore]
        public DateTime LocalStartTime => DateTime.SpecifyKind(StartTime, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime StartTime { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime EndTime { get; set; }

        [BsonIgnore]
        public DateTime LocalEndTime => DateTime.SpecifyKind(EndTime, DateTimeKind.Utc).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull]
        public string? Observation { get; set; }

        [BsonIgnoreIfNull]
        public string? StartMessageId { get; set; }

        [BsonIgnoreIfNull]
        public string? EndMessageId { get; set; }

        [BsonIgnoreIfNull]
        public double? Distance { get; set; }
        
        /// <summary>
        /// A bool is never null, so BsonIgnoreIfNull never applies and the field is always stored,
        /// false unless set.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool NearingEndNotificationSent { get; set; } = false;


        [BsonIgnore]
        public string? DeviceModel { get; set; }

        [BsonIgnore] 
        public string? DevicePlate { get; set; }


        [BsonIgnore]
        public string? DeviceName { get; set; }

        [BsonIgnoreIfNull]
        public string? DriverName { get; set; }

        [BsonIgnoreIfNull]
        public string? Origin { get; set; }

        [BsonIgnoreIfNull]
        public string? Destination { get; set; }

        /// <summary>
        /// Neither list has an initializer, so both are null on a new instance; Passengers is left
        /// out of the document while null, and PassengersNames is never stored.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> Passengers { get; set; }
        [BsonIgnore]
        public List<string> PassengersNames { get; set; }

        [BsonIgnoreIfNull]
        public int? Vacancies { get; set; }




    }
}
