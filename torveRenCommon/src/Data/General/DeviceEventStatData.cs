/*
 * Receives one grouped MongoDB result: the device ObjectId taken from the group's _id and the
 * group's count under Total.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Data.General
{
    public class DeviceEventStatData
    {
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }
        [BsonElement("Total")]
        public int Total { get; set; }
    }
}
