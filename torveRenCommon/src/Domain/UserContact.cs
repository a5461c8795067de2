/*
 * A contact entry with a string ID, name, sector and phone, where each field is dropped from the
 * BSON document when null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class UserContact
    {
        [BsonIgnoreIfNull]
        public string ID { get; set; }
        [BsonIgnoreIfNull]
        public string Name { get; set; }
        [BsonIgnoreIfNull]
        public string Sector { get; set; }
        [BsonIgnoreIfNull]
        public string Phone { get; set; }
    }
}
