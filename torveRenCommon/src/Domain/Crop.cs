using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Domain Crop.Class
    /// Crops by producer/owner
    /// </summary>
    public class Crop{
        /// <summary>
        /// ID of the crop
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Producer/Owner of the crop
        /// </summary>
        [BsonRequired]
        [Description( "Producer/Owner" )]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Integration-ignore - Name of the crop from culture
        /// Compose name: Start year - Culture
        /// </summary>
        [BsonIgnore]
        [Description( "Compose name: Start year - Culture" )]
        public string Name { get => (StartDate.Year.ToString() + " " + Culture.Name); }

        /// <summary>
        /// Culture of the crop
        /// </summary>
        [BsonRequired]
        public CropCulture Culture { get; set; }

        /// <summary>
        /// Start date of the crop
        /// </summary>
        [BsonRequired]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// End date of the crop
        /// </summary>
        [BsonRequired]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// List of areas of the crop
        /// </summary>
        [BsonIgnoreIfNull]
        public List<CropArea> Areas { get; set; }

        /// <summary>
        /// Datetime of creation
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime CreationTime { get; set; }

    }

    /// <summary>
    /// Domain CropArea.Class
    /// </summary>
    public class CropArea{
        /// <summary>
        /// AreaId of the crop's area
        /// </summary>
        [BsonRequired]
        public ObjectId AreaId { get; set; }

        /// <summary>
        /// Name of the crop's area
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// Datetime of assocation
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime CreationTime { get; set; }
    }

    /// <summary>
    /// Domain CropCulture.Class
    /// </summary>
    public class CropCulture{
        /// <summary>
        /// CultureId which crop belongs
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId CultureId { get; set; }

        /// <summary>
        /// Name of the culture (optional, if it is not set will be filled)
        /// </summary>
        [BsonIgnoreIfNull]
        public string Name { get; set; }

    }
}
