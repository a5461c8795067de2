/*
 * Maps one area's visit statistics read from MongoDB, with the area id taken from _id. It adds a
 * display string for the total time spent inside the area.
 */
namespace _torveRen.Common.Data.Device {
    using _torveRen.Common.Utilities;
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization.Attributes;

    public class DeviceAreaStatisticData {
        [BsonElement("_id")]
        public ObjectId AreaId { get; set; }

        [BsonElement("areaTypeId")]
        public ObjectId AreaTypeId { get; set; }

        [BsonElement("name")]
        public string AreaName { get; set; }

        [BsonElement("numberOfVisits")]
        public int NumberOfVisits { get; set; }

        [BsonElement("totalTimeIn")]
        [BsonRepresentation(BsonType.Int32, AllowTruncation = true)]
        public int? TotalTimeIn {
            get; set;
        }

        [BsonIgnore]
        public string TotalTimeInFormatted => DateTimeUtil.GetFormattedTimeSpan(System.TimeSpan.FromSeconds(TotalTimeIn ?? default(int)), includeDays: false, includeHours: true, includeMinutes: false, includeSeconds: false, addSpaces: false);
    }
}
