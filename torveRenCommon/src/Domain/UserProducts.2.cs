/*
 * Stores a product owned by a user, with an optional enum type. TypeFormatted is not stored; it
 * returns that type's description, or an empty string when no type is set.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class UserProducts
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId UserId { get; set; }

        [BsonIgnoreIfNull]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public EnumUserProductsType? Type { get; set; }

        [BsonIgnore]
        public string TypeFormatted
        {
            get
            {
                return Type.HasValue
                    ? Type.Value.GetDescription()
                    : string.Empty;
            }
        }
    }
}
