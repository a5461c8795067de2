/*
 * Holds spraying parameters for a prescription: planned flow, tank volume, drop size and syrup
 * volume, plus each product's planned and realized doses and volumes. Planned values must be
 * present when a document is read; realized ones may be missing.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class PrescriptionSpray
    {
        [BsonRequired]
        public double FlowRate { get; set; }
        [BsonIgnoreIfNull]
        public double FlowRateRealized { get; set; }
        [BsonRequired]
        public double TankVolume { get; set; }
        [BsonRequired]
        public EnumDropSize DropSize { get; set; }
        [BsonIgnore]
        public string DropSizeName => Mapping.GetDropSizeName(DropSize);
        [BsonRequired]
        public double VolumeSyrupPrescription { get; set; }
        [BsonIgnoreIfNull]
        public double VolumeSyrupApplied { get; set; }
        /// <summary>
        /// Must be present on read, so a stored spray with no product list fails to deserialize; an
        /// empty list is still accepted.
        /// </summary>
        [BsonRequired]
        public List<PrescriptionProduct> Products { get; set; }
    }
    public class PrescriptionProduct
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonRequired]
        public ObjectId ProductId { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public EnumUnitMeasure Unit { get; set; }
        /// <summary>
        /// Label computed from Unit through Mapping on each read and not stored.
        /// </summary>
        [BsonIgnore]
        public string UnitName => Mapping.GetUnitMeasureName(Unit);
        [BsonRequired]
        public double DosePerHectare { get; set; }
        [BsonIgnoreIfNull]
        public double DosePerHectareRealized { get; set; }
        [BsonRequired]
        public double DosePerTank { get; set; }
        [BsonIgnoreIfNull]
        public double DosePerTankRealized { get; set; }
        [BsonRequired]
        public double VolumePrescription { get; set; }
        [BsonIgnoreIfNull]
        public double VolumeRealized { get; set; }

        /// <summary>
        /// The output and return volumes stay out of the document until they are given a value.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? VolumeOutput { get; set; }
        [BsonIgnoreIfNull]
        public double? VolumeReturn { get; set; }

        [BsonIgnoreIfNull]
        public string Observation { get; set; }
    }
}
