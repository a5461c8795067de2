/*
 * MongoDB- and JSON-mapped provider record, with its ObjectId fields written through
 * ObjectIdConverter in JSON. Name falls back to FantasyName when empty. NameFormatted adds the
 * city for display.
 */
using System;
using _torveRen.Common.Data.General;
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class Provider
    {
        /// <summary>
        /// Backing field for Name; the Name getter can write to it.
        /// </summary>
        private string name;
        
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }

        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; }

        [BsonIgnoreIfNull]
        public bool InternalUsage { get; set; }

        [BsonRequired]
        public string Name
        {
            // When name is null or empty and FantasyName has text, copies FantasyName into name.
            // Later reads and serialization then return that copy, even if FantasyName changes
            // afterwards. With name null and FantasyName "Store", Name returns "Store".
            get
            {
                if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(FantasyName))
                {
                    name = FantasyName;
                }

                return name;
            }
            set => name = value;
        }

        [BsonIgnoreIfNull]
         public string FantasyName { get; set; }

         /// <summary>
         /// Appends " (City)" only when City has text: Name "Store" with City "Town" gives "Store
         /// (Town)", while an empty City gives just "Store".
         /// </summary>
         [BsonIgnore]
         public string NameFormatted => Name +
                                        (!string.IsNullOrEmpty(City)
                                            ? " (" + City + ")"
                                            : "");

        [BsonRequired]
        public string Document { get; set; }

        [BsonRequired]
        public string Description { get; set; }

        [BsonIgnoreIfNull]
        public string Address { get; set; }

        [BsonIgnoreIfNull]
        public string State { get; set; }

        [BsonIgnoreIfNull]
        public string Postcode { get; set; }

        [BsonIgnoreIfNull]
        public PointData PointData { get; set; }

        [BsonRequired]
        public string City { get; set; }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
