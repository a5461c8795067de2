/*
 * Maps a producer's farm as a MongoDB document, with an embedded FarmLocation and an optional list
 * of PointData.
 */
using _torveRen.Common.Data.General;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class Farm
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [Description("Producer/Owner")]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public FarmLocation Location { get; set; }

        /// <summary>
        /// Size, IsActive and CreationTime are non-nullable, so BsonIgnoreIfNull never omits them;
        /// unset values are written as 0, false or DateTime.MinValue.
        /// </summary>
        [BsonIgnoreIfNull]
        public double Size { get; set; }

        [BsonIgnoreIfNull]
        public List<PointData> Points { get; set; }

        [BsonIgnoreIfNull]
        public bool IsActive { get; set; }

        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
