/*
 * Maps a MongoDB document of distance, speed-exceed and time totals onto plain fields, each bound
 * to its stored BSON element name.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Data.Proxies.Device
{
    public class DriverMetricDashboard
    {
        /// <summary>
        /// The document's _id is read into a KeyData value.
        /// </summary>
        [BsonElement("_id")]
        public KeyData Key;
        [BsonElement("distance")]
        public double Distance;
        [BsonElement("distanceOutOfAllowedPeriod")]
        public double DistanceOutOfAllowedPeriod;
        [BsonElement("numberOfSpeedExceed")]
        public int NumberOfSpeedExceed;
        [BsonElement("totalTimeInSeconds")]
        public int TotalTimeInSeconds;
        /// <summary>
        /// This name must match the stored spelling exactly, or the field stops mapping.
        /// </summary>
        [BsonElement("totalTimOnMovingInSeconds")]
        public int TotalTimOnMovingInSeconds;
    }
}
