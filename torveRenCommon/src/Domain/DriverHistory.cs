/*
 * Captures a driver's identification, document and contact fields in MongoDB, with an UpdaterId
 * ObjectId that goes through ObjectIdConverter in JSON.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class DriverHistory
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UpdaterId { get; set; }

        public String iButton { get; set; }

        public String WiegandiButton { set; get; }

        public DateTime? iButtonUpdateTime { get; set; }

        public String Name { get; set; }

        public String Document { get; set; }

        public String Enrolment { get; set; }

        public String Email { get; set; }

        public String DocumentId { get; set; }

        /// <summary>
        /// Written as UTC; a null expiration is stored as a BSON null because no ignore attribute
        /// is set.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DocumentIdExpiration { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DateFirstCNH { get; set; }

        /// <summary>
        /// A plain int is never null, so this is always stored, as 0 when unset; the same holds for
        /// the IsInactive bool below.
        /// </summary>
        [BsonIgnoreIfNull]
        public int IdentificationType { get; set; }

        [BsonIgnoreIfNull]
        public bool IsInactive { get; set; }

        [BsonIgnoreIfNull]
        public String Telephone { get; set; }

        [BsonIgnoreIfNull]
        public String TelephoneHome { get; set; }
    }
}
