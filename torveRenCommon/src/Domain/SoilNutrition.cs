/*
 * Models a soil nutrition record for one area: a MongoDB document that ties a user and an area to
 * a nutrition type, a crop season and a list of polygons, each polygon being a list of lat/lng
 * points with one numeric value. Enum fields are stored as their string names, and the *Name
 * properties map them to display text through Mapping without being persisted.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class SoilNutrition
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public ObjectId AreaId { get; set; }

        [BsonRequired]
        public string AreaName { get; set; }

        [BsonRequired]
        public ObjectId? ImageId { get; set; }

        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumSoilNutritionType NutritionType { get; set; }

        [BsonIgnore]
        public string NutritionTypeName => Mapping.GetNutritionName(NutritionType);

        /// <summary>
        /// Formats the crop season as "StartYear/EndYear". It reads Crop directly, so a record with
        /// a null Crop throws NullReferenceException here.
        /// </summary>
        [BsonIgnore]
        public string NameFormatted => $"{this.Crop.StartYear}/{this.Crop.EndYear}";

        [BsonRequired]
        public SoilNutritionCrop Crop { get; set; }

        [BsonRequired]
        public List<SoilNutritionPolygon> Polygons { get; set; }

        [BsonRequired]
        public string Description { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Converts the stored UTC CreationTime to South America standard time on each read; the
        /// result is not stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }

    public class SoilNutritionPolygon
    {   
        [BsonRequired]
        public List<LatLngData> Points { get; set; }

        [BsonRequired]
        public double Value { get; set; }
    }

    public class SoilNutritionCrop
    {
        [BsonRequired]
        public int StartYear { get; set; }

        [BsonRequired]
        public int EndYear { get; set; }

        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumCropType CropType { get; set; }

        [BsonIgnore]
        public string CropTypeName => Mapping.GetCropName(CropType);

        [BsonIgnoreIfNull]
        public string Variety { get; set; }
    }
}
