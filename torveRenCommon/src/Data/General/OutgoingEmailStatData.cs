/*
 * Receives a grouped count of outgoing emails whose _id is a compound key of year, month, day and
 * status, with the count under Total.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.General
{
    public class OutgoingEmailStatData
    {
        [BsonElement("_id")]
        public OutgoingEmailStatKeyData Key { get; set; }
        [BsonElement("Total")]
        public int Total { get; set; }
    }

    public class OutgoingEmailStatKeyData
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int Status { get; set; }
        [BsonIgnore]
        public string StatusString { get => ((OutgoingEmail.EmailStatus)Status).GetDescription(); }
    }
}
