/*
 * Settings for area control, persisted as a MongoDB BSON document. It holds minute thresholds for
 * stops and for grouping visits to the same area, area group ids, macro pairs and several lists of
 * area ids. Lists marked BsonIgnoreIfNull are left out of the stored document when unset, so code
 * reading them must allow for null.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class AreaControlSetting
    {
        [Description("Time in minutes")]
        public int MinimunTimeToConsiderStop { get; set; }
        [Description("Time in minutes")]
        public int MinimunTimeToGroupSameArea { get; set; }
        [Description("Time in minutes")]
        public int MinimunStoppedTimeOutOfArea { get; set; }
        /// <summary>
        /// A HashSet, so an id added twice is kept once.
        /// </summary>
        public HashSet<string> AreaGroupsId { get; set; }
        /// <summary>
        /// Each entry pairs an int key with a string, and the list keeps order and duplicates.
        /// </summary>
        public List<KeyValuePair<int, string>> Macro { get; set; }
        [BsonIgnoreIfNull]
        public List<string> AreaToConsiderJourney { get; set; }
        [BsonIgnoreIfNull]
        public List<string> AreaToAvoidEvents { get; set; }
        [BsonIgnoreIfNull]
        public List<string> AreasAllowedPeriod { get; set; }
        [BsonIgnoreIfNull]
        public List<string> AreasUnblockedOutOfAllowedPeriod { get; set; }
        [BsonIgnoreIfNull]
        public List<string> AreasPTOTriggerAllowed { get; set; }
        [BsonIgnoreIfNull]
        public List<string> AreasDoorTriggerAllowed { get; set; }
        /// <summary>
        /// Will not show the stopped time result if the vehicle was stopped inside the areas
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> AreasDisallowedStoppedTime { get; set; }
        [BsonIgnoreIfNull]
        public List<string> AreaTypesToConsiderDealerships { get; set; }
        [Description("in meters")]
        [BsonIgnoreIfNull]
        public int ImportAreaRadius { get; set; }
    }
}
