/*
 * Time zone record whose fields are all required strings; inside this namespace the simple name
 * TimeZone resolves to this class rather than System.TimeZone.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class TimeZone
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public String Name { get; set; }

        [BsonRequired]
        public string Location { get; set; }

        [BsonRequired]
        public String Abbreviation { get; set; }

        [BsonRequired]
        public String Correction { get; set; }

        [BsonRequired]
        public String Hour { get; set; }

    }
}
