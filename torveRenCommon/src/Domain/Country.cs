using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Business.Domain Country.Class
    /// </summary>
    public class Country{
        /// <summary>
        /// ID of the country
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Name of the country
        /// </summary>
        [BsonRequired]
        public string Name;

        /// <summary>
        /// Country code  of the country
        /// </summary>
        [BsonRequired]
        public int Code { get; set; }

        /// <summary>
        /// Country's initials (Ex: BR, US)
        /// </summary>
        [BsonIgnoreIfNull]
        public string Initials { get; set; }
    }
}
