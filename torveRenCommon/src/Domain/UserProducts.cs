/*
 * Maps a user's product document, with an optional type whose description text is computed for
 * display and not stored.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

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
        public Nullable<EnumUserProductsType> Type { get; set; }
        /// <summary>
        /// Empty string when Type has no value, otherwise the enum's GetDescription result.
        /// </summary>
        [BsonIgnore]
        public string TypeFormatted => !Type.HasValue ? string.Empty : Type.Value.GetDescription();
    }
}
