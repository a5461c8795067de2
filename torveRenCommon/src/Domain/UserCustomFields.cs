/*
 * Links a user to a custom field definition through two ObjectIds, with flags for whether the
 * field is required and enabled. Module is derived from Name on every read and is never stored.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class UserCustomFields
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId CustomFieldId { get; set; }

        [BsonRequired]
        public bool Required { get; set; }

        [BsonRequired]
        public bool Enable { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// Module returns the text after the last '(' in Name, with any trailing ')' characters
        /// trimmed. For example, "Phone (Sales)" gives "Sales". With no '(', LastIndexOf returns
        /// -1, so the whole name comes back with any trailing ')' removed. A null Name throws.
        /// </summary>
        [BsonIgnore]
        public string Module
        {
            get
            {
                return this.Name.Substring(this.Name.LastIndexOf('(') + 1).TrimEnd(')');
            }
        }
    }
}
