/*
 * Maps a user's address to a MongoDB document that is also serialized to JSON, with both ObjectId
 * fields converted by ObjectIdConverter. Street, city, state, country, type and creation time are
 * marked required, while postcode, county, point and neighborhood are left out of the document
 * when null. FullAddress builds a one-line display string on each read and is never stored.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class UserAddress
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; }
        [BsonRequired]
        public string Street { get; set; }
        [BsonRequired]
        public string City { get; set; }
        [BsonRequired]
        public string State { get; set; }
        [BsonIgnoreIfNull]
        public string Postcode { get; set; }
        [BsonIgnoreIfNull]
        public string County { get; set; }
        [BsonRequired]
        public string Country { get; set; }
        [BsonIgnoreIfNull]
        public PointData Point { get; set; }
        /// <summary>
        /// Stored as its Int32 value, so changing the numbers behind EnumAddressType members
        /// changes how existing documents are read back.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.Int32)]
        public EnumAddressType Type { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        public long Timestamp { get; set; }
        /// <summary>
        /// FullAddress keeps only non-empty parts, in the order street, county, city, state,
        /// postcode, and joins them with ", ". Country and Neighborhood are never included. For
        /// example, Street "Rua A", City "Campinas", State "SP" and the rest null gives "Rua A,
        /// Campinas, SP". If every part is empty, the result is an empty string.
        /// </summary>
        [BsonIgnore]
        public string FullAddress
        {
            get
            {
                List<string> address = new List<string>();
                if (!string.IsNullOrEmpty(this.Street))
                {
                    address.Add(this.Street);
                }
                if (!string.IsNullOrEmpty(this.County))
                {
                    address.Add(this.County);
                }
                if (!string.IsNullOrEmpty(this.City))
                {
                    address.Add(this.City);
                }
                if (!string.IsNullOrEmpty(this.State))
                {
                    address.Add(this.State);
                }
                if (!string.IsNullOrEmpty(this.Postcode))
                {
                    address.Add(this.Postcode);
                }
                return string.Join(", ", address);
            }
        }
        [BsonIgnoreIfNull]
        public string Neighborhood { get; set; }
    }
}
