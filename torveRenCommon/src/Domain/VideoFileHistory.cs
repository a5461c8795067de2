/*
 * Stores, for one device identifier string, the required list of its file-history entries.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class VideoFileHistory
    {
        [BsonRequired()]
        public string DeviceId { get; set; }
        [BsonRequired()]
        public List<string> FileHistory { get; set; }
    }
}
