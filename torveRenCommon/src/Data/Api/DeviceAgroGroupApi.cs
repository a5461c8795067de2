/*
 * A named group of device ids with an optional color; when Color is null, BsonIgnoreIfNull leaves
 * it out of the BSON document.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Api
{
    public class DeviceAgroGroupApi
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<string> Devices { get; set; }

        [BsonIgnoreIfNull]
        public string Color { get; set; }
    }
}
