using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceCan
    {
        #region [ Properties ]

        /// <summary>
        /// Every field is a non-nullable value type, so it is always stored and an unread value
        /// shows up as 0.
        /// </summary>
        [BsonIgnoreIfNull]
        public double Speed { get; set; }

        //Revolutions Per Minute - rpm
        [BsonIgnoreIfNull]
        public int Rpm { get; set; }

        //The odometer is the devices that tracks the distance traveled by the car or truck
        [BsonIgnoreIfNull]
        public int Odometer { get; set; }

        //Engine Temperature
        [BsonIgnoreIfNull]
        public int EngineTemperature { get; set; }

        /// <summary>
        /// Kept apart from FuelLevel1 and FuelLevel2 and never combined with them in this class.
        /// </summary>
        [BsonIgnoreIfNull]
        public int FuelLevel { get; set; }

        [BsonIgnoreIfNull]
        public int FuelLevel1 { get; set; }

        [BsonIgnoreIfNull]
        public int FuelLevel2 { get; set; }

        #endregion

    }
}
