/*
 * MongoDB document for a passbook product created by a user, holding a name, an Endurance in days
 * and a UTC creation time. Id and UserId go through ObjectIdConverter in Newtonsoft.Json. Name and
 * Endurance match the fields of PassbookProductData.
 */
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class PassbookProduct
    {
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired, System.ComponentModel.Description("Days")]
        public int Endurance { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
