/*
 * Defines two types embedded in Maintenance: a named checklist item flagged as executed or not,
 * read by MaintenanceItemsExecuted and MaintenanceItemsNoExecuted, and a comment holding author,
 * text and a UTC timestamp that CommentString orders newest first.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class MaintenanceItem
    {
        [BsonIgnoreIfNull]
        [Description("Item id")]
        public string Id { get; set; }

        [BsonIgnoreIfNull]
        [Description("Item name")]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        [Description("Executed")]
        public bool Executed { get; set; }
    }

    public class MaintenanceCommentData
    {
        public string UserName { get; set; }
        public string Comment { get; set; }

        [BsonIgnoreIfNull]
        [Description("Started datetime")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalDateTime
        {
            get
            {
                // Converted on each read through DateTimeUtil.ToLocal with the same fixed zone
                // that Maintenance uses.
                return DateTimeUtil.ToLocal(this.DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }
    }
}
