/*
 * Describes a geographic area stored in MongoDB and exchanged as JSON: an owner, an optional
 * embedded farm, a polygon of points, display and alert settings, and per-device-group speed and
 * RPM limits. Several read-only members are rebuilt on each read and are not stored in BSON:
 * ID_String, NameFormatted, Point, IsHistoryOnlyValue and LocalCreationTime. Code and
 * NameFormatted depend on Name through a fallback tag, so the order in which Name and Code are
 * assigned matters. The three small classes at the end are the elements of the Devices,
 * SpeedControl and RpmControl lists.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Text;
using _torveRen.Common.Maps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class GeoFence
    {
        /// <summary>
        /// Backing value for Code; null or empty makes the getter fall back to a tag built from
        /// Name.
        /// </summary>
        private string code;
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }
        [BsonIgnore]
        public string ID_String { get { return this.ID.ToString(); } }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; }
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId AreaTypeId { get; set; }
        [BsonIgnoreIfNull]
        public GeoFarm Farm { get; set; }
        [BsonIgnoreIfNull]
        public bool AreaAlert { get; set; }
        [BsonIgnoreIfNull]
        public int TypeArea { get; set; }
        /// <summary>
        /// The getter returns the stored code, or Text.GetTag of Name (an empty string when Name is
        /// null) if none is stored. The setter turns an empty value into that tag as it stands at
        /// assignment time, so assigning Code before Name fixes a tag built from an empty or
        /// earlier name, while leaving Code unset keeps the tag following later changes to Name.
        /// </summary>
        [BsonIgnoreIfNull]
        public string Code { get { return string.IsNullOrEmpty(code) ? Text.Text.GetTag(Name ?? string.Empty) : code; } set { code = !string.IsNullOrEmpty(value) ? value : Text.Text.GetTag(Name ?? string.Empty); } }
        [BsonRequired]
        public string Name { get; set; }
        /// <summary>
        /// Shows Name alone only when Code comes back empty; otherwise it joins them, e.g. Code
        /// "A1" and Name "North" give "A1 - North".
        /// </summary>
        [BsonIgnore]
        public string NameFormatted { get { return string.IsNullOrEmpty(Code) ? Name : Code + " - " + Name; } }
        [BsonIgnoreIfNull]
        public string Address { get; set; }
        [BsonIgnoreIfNull]
        public string Description { get; set; }
        [BsonIgnoreIfNull]
        public List<PointData> Points { get; set; }
        /// <summary>
        /// Recomputed from Points on every read through Maps.Point.GetPolygonCenter and returned as
        /// a fresh PointData carrying only latitude and longitude, so changing the result leaves
        /// Points untouched.
        /// </summary>
        [BsonIgnore]
        public PointData Point { get { PointData point = Maps.Point.GetPolygonCenter(Points); return new PointData() { Latitude = point.Latitude, Longitude = point.Longitude }; } }
        [BsonIgnoreIfNull]
        [Description("Norvelix: Size of farm area")]
        public double Size { get; set; }
        [BsonIgnoreIfNull]
        public int Priority { get; set; }
        [BsonIgnoreIfNull]
        [Obsolete("Do not use it.")]
        public List<List<PointData>> MultiFences { get; set; }
        [BsonIgnoreIfNull]
        public int MaxTimeInMinutes { get; set; }
        [BsonIgnoreIfNull]
        public List<GeoFenceSpeedControl> SpeedControl { get; set; }
        [BsonIgnoreIfNull]
        public List<GeoFenceRpmControl> RpmControl { get; set; }
        /// <summary>
        /// Deserialization fills in this default when a stored document has no Color; an object
        /// built in code starts with null.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDefaultValue("#e74c3c")]
        public string Color { get; set; }
        [BsonIgnoreIfNull]
        public List<GeoFenceDeviceStatus> Devices { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        [BsonIgnoreIfNull]
        public bool? IsHistoryOnly { get; set; }
        /// <summary>
        /// Reads a missing IsHistoryOnly as false.
        /// </summary>
        [BsonIgnore]
        public bool IsHistoryOnlyValue { get => IsHistoryOnly.GetValueOrDefault(); }
        /// <summary>
        /// Converts the stored UTC CreationTime with a fixed time zone for display; it is not
        /// persisted.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime { get { return DateTimeUtil.ToLocal(this.CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }


        /// <summary>
        /// Like IsEmpty below, this lives only in memory and is never written to or read from BSON.
        /// </summary>
        [BsonIgnore]
        public DateTime LastPoint { get; set; }
        [BsonIgnoreIfNull]
        [Description("If it´s lineString we should render as line in google maps.")]
        public bool? IsLineString { get; set; }
        [BsonIgnoreIfNull]
        [Description("Norvelix: Determine worked area. Used to calculate time elapsed between areas, and to compute work time.")]
        public bool? IsControlArea { get; set; }
        [BsonIgnoreIfNull]
        [Description("Norvelix: Determine worked area. Used to calculate time elapsed between areas, and to compute work time.")]
        public bool? IsWorkedArea { get; set; }
        [BsonIgnoreIfNull]
        [Description("Norvelix: Determine distribution area.")]
        public bool? IsDistributionArea { get; set; }
        [BsonIgnore]
        public bool IsEmpty { get; set; }
        [BsonIgnoreIfNull]
        public bool IsActive { get; set; }
        [BsonIgnoreIfNull]
        public int FullAddressHashCode { get; set; }
        [JsonIgnore]
        public string ID_UserAsStr { get { return this.ID_User.ToString(); } }
    }

    public class GeoFenceDeviceStatus
    {
        public string ID_Device { get; set; }
        public int Status { get; set; }
        public DateTime LastGeoFenceTime { get; set; }
    }

    public class GeoFenceSpeedControl
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceGroupId { get; set; }
        /// <summary>
        /// Nullable, so a limit left unset is left out of the stored element.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? MaxSpeed { get; set; }
        [BsonIgnoreIfNull]
        public bool EnableAlert { get; set; }
    }

    public class GeoFenceRpmControl
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceGroupId { get; set; }
        [BsonIgnoreIfNull]
        public int? MaxRpm { get; set; }
        [BsonIgnoreIfNull]
        public bool EnableAlert { get; set; }
    }
}
