/*
 * Records one area of a prescription: its size, the planned area, and realized figures such as
 * area, fuel and hour meters. The nullable fields stay out of the stored document until they are
 * filled.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class PrescriptionArea
    {
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        [BsonRequired]
        public ObjectId AreaId { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public double Size { get; set; }
        [BsonRequired]
        public double AreaPrescription { get; set; }
        [BsonIgnoreIfNull]
        public double? AreaRealized { get; set; }
        [BsonIgnoreIfNull]
        public double? FuelConsumption { get; set; }
        [BsonIgnoreIfNull]
        public double? HourmeterEngine { get; set; }
        [BsonIgnoreIfNull]
        public double? HourmeterWorked { get; set; }
        [BsonIgnoreIfNull]
        public string Observation { get; set; }
    }
}
