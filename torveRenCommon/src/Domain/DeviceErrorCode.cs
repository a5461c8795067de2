/*
 * Stores an error code reported by a device, with an optional DM1 record describing the fault, and
 * derives display values from it. Occurrence time is kept in UTC and converted to a fixed zone.
 * Insertion time comes from the timestamp inside the ObjectId id. Key groups codes by lamp state,
 * FMI and SPN, using the same lamp precedence as LampStatus.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceErrorCode
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId DeviceId { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? DeviceGpsId { get; set; }

        [BsonIgnoreIfNull]
        public int? Hourmeter { get; set; }

        [BsonIgnoreIfNull]
        public DeviceErrorCodeDm1 Dm1 { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime OccurrenceTime { get; set; }

        [BsonIgnore]
        public DateTime LocalOccurrenceTime { get { return OccurrenceTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }

        /// <summary>
        /// The ObjectId timestamp holds whole seconds only, so this value has no sub-second part.
        /// </summary>
        [BsonIgnore]
        public DateTime InsertionDateTime { get { return Id.CreationTime; } }

        /// <summary>
        /// Converts with the host's local time zone, unlike the fixed zone used by
        /// LocalOccurrenceTime, so the two can differ.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalInsertionDateTime { get { return Id.CreationTime.ToLocalTime(); } }

        [BsonIgnore]
        public string IdAsStr { get { return Id.ToString(); } }

        [BsonIgnore]
        public string DeviceIdAsStr { get { return DeviceId.ToString(); } }

        [BsonIgnore]
        public bool Dm1IsAvailable { get { return Dm1 != null; } }

        [BsonIgnore]
        public string Key
        {
            get
            {
                if (!Dm1IsAvailable)
                {
                    return "DM1_EMPTY";
                }
                else
                {
                    // Red outranks amber, and neither gives OL; for example, red on with Fmi 3 and
                    // Spn 110 gives "RL|3|110".
                    var lampStatus = Dm1.RedLampOn ? "RL" :
                                     Dm1.AmberLampOn ? "AL" : "OL";

                    return $"{lampStatus}|{Dm1.Fmi}|{Dm1.Spn}";
                }
            }
        }
    }

    public class DeviceErrorCodeDm1
    {
        [BsonIgnoreIfNull]
        public int Spn { get; set; }

        [BsonIgnoreIfNull]
        public string SpnDescription { get; set; }

        [BsonIgnoreIfNull]
        public int Fmi { get; set; }

        [BsonIgnoreIfNull]
        public string FmiDescription { get; set; }

        [BsonIgnoreIfNull]
        public int Occurrence { get; set; }

        [BsonIgnoreIfNull]
        public int Source { get; set; }

        [BsonIgnoreIfNull]
        public bool RedLampOn { get; set; }

        [BsonIgnoreIfNull]
        public bool AmberLampOn { get; set; }

        [BsonIgnore]
        public string LampStatus { get { return RedLampOn ? "Falha" : (AmberLampOn ? "Alarme" : "Notificação"); } }
    }
}
