/*
 * Describes a user's expense category as a MongoDB document, with its enums stored as Int32 and
 * two Portuguese display names that are computed on read and never saved. The name getters throw
 * for any enum value they don't map, so a stored integer outside the handled cases fails when it
 * is displayed, not when it is loaded.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class ExpenseType
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }
        
        [BsonIgnoreIfNull]
        public ObjectId? CreatorId { get; set; }

        [BsonRequired]
        public string Category { get; set; }
        
        [BsonIgnoreIfNull]
        public List<string> SubCategory { get; set; }

        /// <summary>
        /// CategoryType is a non-nullable enum, so BsonIgnoreIfNull never omits it; an unset value
        /// is written as 0.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumExpenseCategory CategoryType { get; set; }
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumExpenseType Type { get; set; }
        /// <summary>
        /// When the element is missing from a stored document, deserialization fills in U instead
        /// of the enum's zero value.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDefaultValue(EnumExpenseUnitOfMeasurement.U)]
        [BsonRepresentation(BsonType.Int32)]
        public EnumExpenseUnitOfMeasurement UnitOfMeasurement { get; set; }

        [BsonIgnore]
        public string TypeName
        {
            get
            {
                // Only VARIABLE and FIXED have names; any other value throws.
                switch (Type)
                {
                    case EnumExpenseType.VARIABLE:
                        return "Variável";
                    case EnumExpenseType.FIXED:
                        return "Fixo";
                    default: throw new Exception($"EnumExpenseType.{Type} name not found!");
                }
            }
        }

        [BsonIgnore]
        public string CategoryTypeName
        {
            get
            {
                switch (CategoryType)
                {
                    case EnumExpenseCategory.OTHERS:
                        return "Despesas";
                    case EnumExpenseCategory.TRAFFIC_FINE:
                        return "Multas";
                    case EnumExpenseCategory.FUEL:
                        return "Combustível";
                    case EnumExpenseCategory.CLAIM:
                        return "Sinistro";
                    default: throw new Exception($"EnumExpenseCategory.{CategoryType} name not found!");
                }
            }
        }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [Obsolete]
        [BsonIgnoreIfNull]
        public bool? InternalUsage { get; set; }
    }
}
