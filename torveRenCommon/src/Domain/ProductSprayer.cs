/*
 * MongoDB document for a sprayer product owned by one user, storing its unit and category as
 * enums. Their display names come from Mapping lookups and are not persisted.
 */
using System;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class ProductSprayer
    {
    	[BsonId]
    	[Description("Product id")]
    	public ObjectId Id { get; set; }

    	[BsonRequired]
    	[Description("User id")]
    	public ObjectId UserId { get; set; }

    	[BsonRequired]
    	[Description("Product name")]
    	public string Name { get; set; }
    
    	[BsonRequired]
    	[Description("Product unit mesure")]
    	public EnumUnitMeasure Unit { get; set; }

        /// <summary>
        /// Recomputed from Mapping on every read, so changing a name in Mapping changes the output
        /// without touching stored documents.
        /// </summary>
        [BsonIgnore]
        public string UnitName => Mapping.GetUnitMeasureName(Unit);

        [BsonIgnoreIfNull]
        [Description("Category")]    
    	public EnumProductCategory Category { get; set; }
    
        [BsonIgnore]
        public string CategoryName => Mapping.GetProductCategoryName(Category);
    
        [BsonIgnoreIfNull]
        [Description("Active Principle")]
        public string ActivePrinciple { get; set; }

    	/// <summary>
    	/// Stored as UTC and returned as UTC on load.
    	/// </summary>
    	[BsonRequired]
    	[Description("Creation date")]
    	[BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
