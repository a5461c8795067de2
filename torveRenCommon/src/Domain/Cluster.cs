/*
 * Cluster holds a list of AreasClustered entries plus a range and a volume-by-time setting. Each
 * AreasClustered entry has its own area names with time, volume, weight and value figures. Both
 * types are stored as BSON, and the computed StringAreasClustered is kept out of storage.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class Cluster
    {
        /// <summary>
        /// When this is null, StringAreasClustered also returns null, not an empty list.
        /// </summary>
        [BsonIgnoreIfNull] public List<AreasClustered>? AreasClustered { get; set; }

        [BsonIgnoreIfNull]
        [Description("In meters")]
        public int Range { get; set; }

        [BsonIgnoreIfNull]
        [Description("In seconds")]
        public int VolumeByTime { get; set; }

        /// <summary>
        /// Flattens the areas of all clusters; duplicates remain, and a null Areas inner list
        /// is skipped.
        /// </summary>
        [BsonIgnore] public List<string>? StringAreasClustered => AreasClustered?.SelectMany(x => x.Areas ?? Enumerable.Empty<string>())?.ToList();
    }

    /// <summary>
    /// Nothing here checks that Areas is non-empty or that the numeric figures are positive.
    /// </summary>
    public class AreasClustered
    {
        [BsonIgnoreIfNull] public List<string>? Areas { get; set; }

        [BsonIgnoreIfNull]
        [Description("In minutes")]
        public int MaxTimeInMinutes { get; set; }


        [BsonIgnoreIfNull]
        [Description("In seconds")]
        public int TimeIn { get; set; }

        [BsonIgnoreIfNull] public double Volume { get; set; }
        [BsonIgnoreIfNull] public double Weight { get; set; }
        [BsonIgnoreIfNull] public double Value { get; set; }
    }
}
