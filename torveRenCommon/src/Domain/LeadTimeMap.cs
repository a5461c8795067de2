/*
 * LeadTimeMap is a stored map configuration owned by a user that links map templates and device
 * group ids. Only ids, names and flags are persisted. User, Templates, DevicesGroup and
 * DevicesPosition are BsonIgnore, so they stay unset after a load until filled in memory. The two
 * name-string properties read those in-memory lists for display, and DeviceTemplatePosition pairs
 * a device with a message and a send flag.
 */
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class LeadTimeMap
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonIgnoreIfNull]
        public bool IgnoreDevicesInsideControlArea { get; set; }

        /// <summary>
        /// Each MapTemplate keeps its id as text, not as an ObjectId.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<MapTemplate> MapTemplates { get; set; }


        [BsonIgnoreIfNull]
        public List<string>? DeviceGroupId { get; set; }

        [BsonIgnore]
        public User? User { get; set; }


        [BsonIgnore]
        public List<LeadTimeTemplate>? Templates { get; set; }


        [BsonIgnore]
        public List<DeviceGroup>? DevicesGroup { get; set; }

        [BsonIgnore]
        public List<DeviceTemplatePosition> DevicesPosition { get; set; }

        /// <summary>
        /// Joins template names with ", " in list order. A null list gives an empty string, and a
        /// null name becomes an empty segment, so names A and null give "A, ".
        /// </summary>
        [BsonIgnore]
        public string? TemplatesNamesString => Templates != null ? string.Join(", ", Templates.Select(x => x.Name).ToArray()) : "";

        /// <summary>
        /// Follows the same rules as TemplatesNamesString, applied to DevicesGroup.
        /// </summary>
        [BsonIgnore]
        public string? DevicesGroupNamesString => DevicesGroup != null ? string.Join(", ", DevicesGroup.Select(x => x.Name).ToArray()) : "";
    }

    /// <summary>
    /// Every member is BsonIgnore, so this type lives only in memory.
    /// </summary>
    public class DeviceTemplatePosition
    {
        [BsonIgnore]
        public Device Device { get; set; }
        [BsonIgnore]
        public DeviceMessageNewSingle DeviceMessage { get; set; }

        [BsonIgnore]
        public bool SendEvent { get; set; }
    }

    public class MapTemplate
    {
        [BsonIgnoreIfNull]
        public string? Name { get; set; }

        [BsonIgnoreIfNull]
        public string? Id { get; set; }
    }
}
