/*
 * Defines the MongoDB documents for a passbook. The root Passbook is owned by a UserId and holds
 * embedded copies of its area and product, a current Status and a list of status changes. Each
 * history entry records who set a status and when. ObjectId properties marked with
 * ObjectIdConverter go through that converter when written with Newtonsoft.Json. Stored times are
 * UTC, and ignored Local* properties give South America Standard Time.
 */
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
    public class Passbook
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonIgnoreIfNull, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UpdaterId { get; set; }
        [BsonIgnoreIfNull]
        public string UpdaterName { get; set; }
        /// <summary>
        /// Embedded value holding the area's id, name and polygon flag inside the passbook
        /// document, not just a reference id.
        /// </summary>
        [BsonRequired]
        public PassbookAreaData Area { get; set; }
        [BsonRequired]
        public PassbookProductData Product { get; set; }
        [BsonRequired] 
        public EnumPassbookStatus Status { get; set; }
        [BsonIgnoreIfNull]
        public string Field { get; set; }
        [BsonIgnoreIfNull]
        public string Description { get; set; }
        /// <summary>
        /// Nullable list; when it is null, the History element is omitted from the stored document.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<PassbookHistory> History { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime ApplicationEndTime { get; set; }
        [BsonIgnore]
        public DateTime LocalApplicationEndTime { get { return ApplicationEndTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        [BsonIgnore]
        public DateTime LocalCreationTime { get { return CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }
    }

    public class PassbookHistory
    {
        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UpdaterId { get; set; }
        [BsonRequired]
        public string UpdaterName { get; set; }
        [BsonRequired]
        public EnumPassbookStatus Status { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime UpdateTime { get; set; }
        [BsonIgnore]
        public DateTime LocalUpdateTime { get { return UpdateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }

    }

    public class PassbookAreaData
    {
        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public bool IsPolygon { get; set; }
    }

    /// <summary>
    /// Embedded product data; because its Id is marked BsonId, it is stored under the _id element
    /// name inside the Passbook document.
    /// </summary>
    public class PassbookProductData
    {
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        /// <summary>
        /// Endurance is counted in days, and PassbookProduct declares the same field with the same
        /// attribute.
        /// </summary>
        [BsonRequired, System.ComponentModel.Description("Days")]
        public int Endurance { get; set; }
    }
}
