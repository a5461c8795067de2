/*
 * Holds one prescription for a device: its type, status, number, dates, operators, areas and the
 * spray, harvest or seed details. The Name-suffixed properties and LocalCreationTime are computed
 * on every read through Mapping and ToLocal and are never stored, so they follow any change to the
 * enum or time they are built from.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class Prescription
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public EnumPrescriptionType PrescriptionType { get; set; }
        [BsonIgnore]
        public string PrescriptionTypeName => Mapping.GetPrescriptionTypeName(PrescriptionType);
        [BsonRequired]
        [Description("Presctiption number <autoincrement>")]
        public long Number { get; set; }
        [BsonRequired]
        public EnumPrescriptionStatus Status { get; set; }
        [BsonIgnore]
        public string PrescriptionStatusName => Mapping.GetPrescriptionStatusName(Status);
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DatePrescription { get; set; }
        /// <summary>
        /// Nullable, so the field can stay empty until a realized date is assigned.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DateRealized { get; set; }
        [BsonIgnoreIfNull]
        public List<DriverOperator> Operators { get; set; }
        [BsonRequired]
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }
        [BsonRequired]
        public string DeviceName { get; set; }
        [BsonRequired]
        public EnumCropType CropType { get; set; }
        [BsonIgnore]
        public string CropTypeName => Mapping.GetCropName(CropType);
        /// <summary>
        /// Each entry holds the planned and realized figures for one area; while the list is null,
        /// it is left out of the document.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<PrescriptionArea> Areas { get; set; }
        [BsonIgnoreIfNull]
        public PrescriptionSprayConditions SprayConditions { get; set; }
        /// <summary>
        /// Each of these three detail objects is left out of the document while it is null.
        /// </summary>
        [BsonIgnoreIfNull]
        public PrescriptionSpray Sprays { get; set; }
        [BsonIgnoreIfNull]
        public PrescriptionHarvest Harvests { get; set; }
        [BsonIgnoreIfNull]
        public PrescriptionSeed Seeders { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Converts the UTC CreationTime with one fixed time zone on every read, whatever the
        /// viewer's location.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
