/*
 * Maps a passenger reference inside a device message. Each field is optional and is left out of
 * the stored document when null.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class DeviceMessagePassenger
    {
        [BsonIgnoreIfNull]
        public ObjectId? Id { get; set; }

        [BsonIgnoreIfNull]
        public string Code { get; set; }

        [BsonIgnoreIfNull]
        public string Name { get; set; }
    }
}
