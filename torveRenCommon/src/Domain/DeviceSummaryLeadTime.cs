/*
 * Holds a lead-time summary row for a device, kept in MongoDB, with every field left out of the
 * stored document while it is null.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceSummaryLeadTime
    {
        #region Public Fields

        [BsonIgnoreIfNull]
        public string LeadTimeId;

        [BsonIgnoreIfNull]
        public string Name;

        /// <summary>
        /// Areas, volume, weight and value are held as strings, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        [BsonIgnoreIfNull]
        public string TotalAreas;

        [BsonIgnoreIfNull]
        public string AccomplishedAreas;

        [BsonIgnoreIfNull]
        public string AccomplishedDeparture;

        [BsonIgnoreIfNull]
        public string MissingAreas;

        [BsonIgnoreIfNull]
        public string TotalVolume;

        [BsonIgnoreIfNull]
        public string TotalWeight;

        [BsonIgnoreIfNull]
        public string TotalValue;

        [BsonIgnoreIfNull]
        public string DriverName;

        #endregion
    }
}
