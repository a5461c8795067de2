using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Domain CustomFields.Class
    /// </summary>
    public class CustomFields{
        /// <summary>
        /// ID of the custom fields
        /// </summary>
        [BsonId]
        [JsonConverter( typeof( ObjectIdConverter ) )]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Name of the custom fields
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }
    }
}
