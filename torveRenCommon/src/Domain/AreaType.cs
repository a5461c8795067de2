using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// This is the entity to describe <see cref="_torveRen.Common.Data.AreaData"/> in mongodb using drivers
    /// </summary>
    public class AreaType
    {
        /// <summary>
        /// Identifier used in mongodb
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Identification of the owner of this type
        /// </summary>
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Identification of the creator of this type
        /// </summary>
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId CreatorId { get; set; }

        /// <summary>
        /// Name of the type. It must be unique
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// Container that represents HTML color 'rgb(122, 0, 122)'
        /// </summary>
        [BsonIgnoreIfNull]
        public string Color { get; set; }


        /// <summary>
        /// Will segment the type to inform this is a group with a special behavior. Like foundby.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumAreaTypeSegment AreaTypeSegment { get; set; }


        /// <summary>
        /// EnumExtention.GetDescription(this.AreaTypeSegment)
        /// </summary>
        [BsonIgnore]
        public string SubTypeName
        {
            // The label comes from the enum's description, so renaming that description changes
            // what is displayed here.
            get
            {
                return EnumExtention.GetDescription(this.AreaTypeSegment);
            }
        }

        /// <summary>
        /// Additional description
        /// </summary>
        [BsonIgnoreIfNull]
        public string AdditionalInformation { get; set; }

        /// <summary>
        /// This group can set status according the event type
        /// </summary>
        [BsonIgnoreIfNull]
        public List<AreaStatusTypeInOut> AreaStatusTypeInOut { get; set; }

        /// <summary>
        /// Status In of area type. If this [type] is a Terminal, all areas inside this Terminal have this status
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public ObjectId? StatusIdIn;

        /// <summary>
        /// Status Out of area type. If this [type] is a Terminal, all areas inside this Terminal have this status
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public ObjectId? StatusIdOut;


        /// <summary>
        /// Native size to be overwritten in a searching. Top is latitude change.
        /// </summary>
        [BsonIgnoreIfNull]
        public int Top;
        /// <summary>
        /// Native size to be overwritten in a searching. Left is longitude change.
        /// </summary>
        [BsonIgnoreIfNull]
        public int Left;

        /// <summary>
        /// Creation time taken from the identifier, converted to local time
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            // Reads the time out of the ObjectId, which holds whole seconds only; a default Id
            // gives the Unix epoch start.
            get { return DateTimeUtil.ToLocal(this.Id.CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        /// <summary>
        /// Identification of the user that updated this area.
        /// </summary>
        [BsonIgnoreIfNull]
        public string UpdateUserId { get; set; }
        /// <summary>
        /// Name of the user that updated this area.
        /// </summary>
        [BsonIgnoreIfNull]
        public string UpdateUserName { get; set; }

        /// <summary>
        /// Used for logic deletion
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// One in/out status rule for an area type; every member is optional and is left out of the
    /// document when null.
    /// </summary>
    public class AreaStatusTypeInOut
    {
        /// <summary>
        /// Status In of area type. If this [type] is a Terminal, all areas inside this Terminal have this status
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? StatusIdIn;

        /// <summary>
        /// Status Out of area type. If this [type] is a Terminal, all areas inside this Terminal have this status
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? StatusIdOut;

        /// <summary>
        /// Status Condition of area type. If this [type] is a Terminal, all areas inside this Terminal have this status
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? StatusIdCondition;

        /// <summary>
        /// Reference to area 'from' when 'to' area has a 'status' that match 'resulting status'
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromAreaTypeId;

        /// <summary>
        /// Reference to area 'from' when 'from' area has a 'status Condition' that match 'resulting status'
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromStatusIdCondition;

        /// <summary>
        /// Reference to area 'from' when 'from' area has a 'status Condition' that match 'resulting status In'
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromStatusIdIn;

        /// <summary>
        /// Reference to area 'from' when 'from' area has a 'status Condition' that match 'resulting status Out'
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromStatusIdOut;
    }

    /// <summary>
    /// This is to identify the link between a type and status according the enter or exist of event type
    /// </summary>
    public class AreaStatusLink
    {
        /// <summary>
        /// Every member is BsonIgnore, so this link is never written to MongoDB and travels only
        /// through JSON.
        /// </summary>
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromAreaTypeId;
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromStatusIdCondition;
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromStatusIdIn;
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FromStatusIdOut;
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ToAreaTypeId;
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ToStatusIdCondition;
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ToStatusIdIn;
        [BsonIgnore]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ToStatusIdOut;
    }
}
