/*
 * Describes a stored map point with its location, radius, optional per-device-group speed and RPM
 * limits, and display helpers. Properties marked BsonIgnore are computed or held only at run time
 * and are never written to the database; the rest map to document fields. Code and NameFormatted
 * both read Name, so Name should be set before Code is assigned or either is read.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class PointOfInterest
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonId]
        public ObjectId ID { get; set; }
        /// <summary>
        /// Recomputed from ID on every read and never stored, so it always matches the current ID.
        /// </summary>
        [BsonIgnore]
        public string ID_String => ID.ToString();
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonIgnoreIfNull]
        public ObjectId AreaTypeId { get; set; }
        [BsonIgnoreIfNull]
        public int TypeArea { get; set; }
        [BsonIgnoreIfNull]
        public bool AreaAlert { get; set; }
        //Account ID
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonIgnoreIfNull]
        public ObjectId ID_User { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        /// <summary>
        /// Reads the Code getter, so with no stored code the tag of Name becomes the prefix; the
        /// bare Name comes back only when that tag is also empty. Example: Code "A1" and Name
        /// "Depot" give "A1 - Depot".
        /// </summary>
        [BsonIgnore]
        public string NameFormatted => string.IsNullOrEmpty(Code) ? Name : $"{Code} - {Name}";
        [BsonIgnoreIfNull]
        public string Address { get; set; }
        [BsonIgnoreIfNull]
        public string Description { get; set; }
        [BsonRequired]
        public PointData Point { get; set; }
        /// <summary>
        /// Backing field for Code; while it is null or empty, the getter falls back to the tag of
        /// the current Name.
        /// </summary>
        string code;
        [BsonIgnoreIfNull]
        public string Code
        {
            get => string.IsNullOrEmpty(code) ? Name.GetTag() : code;
            // An empty value stores the tag of Name as it is at assignment time, so later Name
            // changes don't alter it; assigning Code before Name stores the tag of the earlier
            // Name.
            set => code = string.IsNullOrEmpty(value) ? Name.GetTag() : value;
        }
        // In meters
        [BsonIgnoreIfNull]
        public int Radius { get; set; }
        [BsonIgnoreIfNull]
        public int Priority { get; set; }
        [BsonIgnoreIfNull]
        public int MaxTimeInMinutes { get; set; }
        [BsonIgnoreIfNull]
        public List<PointOfInterestSpeedControl> SpeedControl { get; set; }
        [BsonIgnoreIfNull]
        public List<PointOfInterestRpmControl> RpmControl { get; set; }
        [BsonIgnoreIfNull]
        public int? FullAddressHashCode { get; set; }
        /// <summary>
        /// When a stored document lacks this field, deserialization fills in this fixed default
        /// string.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDefaultValue("#e74c3c")]
        public string Color { get; set; }
        //***********************************************************
        //Init Deprecated
        //***********************************************************
        [BsonIgnoreIfNull]
        [Obsolete("We're not going to control dangerous zone anymore")]
        public bool IsDangerousZone { get; set; }
        [Obsolete("We're not going to use it anymore, you should DELETE de point if you don´t need it")]
        [BsonIgnoreIfNull]
        public bool IsEnabled { get; set; }
        [Obsolete("All points will be able to send alert")]
        [BsonIgnoreIfNull]
        public bool CanSendAlert { get; set; }
        [BsonIgnoreIfNull]
        [Obsolete("Not used, use instead AreaTypeId")]
        public int Type { get; set; }
        //***********************************************************
        //End Deprecated
        //***********************************************************
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        [BsonIgnoreIfNull]
        public bool? IsHistoryOnly { get; set; }
        /// <summary>
        /// A missing IsHistoryOnly reads as false.
        /// </summary>
        [BsonIgnore]
        public bool IsHistoryOnlyValue => IsHistoryOnly.GetValueOrDefault();
        /// <summary>
        /// Always returns an empty string and is not stored.
        /// </summary>
        [BsonIgnore]
        [Obsolete("All points will have same image")]
        public string Image => string.Empty;
        /// <summary>
        /// Distance and Update are not persisted, so any value set at run time is lost after saving
        /// and reloading.
        /// </summary>
        [BsonIgnore]
        public double Distance { get; set; }
        [BsonIgnore]
        public bool Update { get; set; }
    }
    /// <summary>
    /// Holds a speed limit and an alert switch for the devices of one group at this point; MaxSpeed
    /// is written only when set.
    /// </summary>
    public class PointOfInterestSpeedControl
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId DeviceGroupId { get; set; }
        [BsonIgnoreIfNull]
        public int? MaxSpeed { get; set; }
        //When will all devices of the group Id EnabledAlert
        [BsonIgnoreIfNull]
        public bool EnableAlert { get; set; }
    }
    /// <summary>
    /// Same shape as the speed control, but holds an RPM limit.
    /// </summary>
    public class PointOfInterestRpmControl
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId DeviceGroupId { get; set; }
        [BsonIgnoreIfNull]
        public int? MaxRpm { get; set; }
        //When will all devices of the group Id EnabledAlert
        [BsonIgnoreIfNull]
        public bool EnableAlert { get; set; }
    }
}
