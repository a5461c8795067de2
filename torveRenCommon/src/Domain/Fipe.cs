/*
 * Maps a brand entry as one MongoDB document, with its models embedded as FipeModel items in
 * Models.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class Fipe
    {
        /// <summary>
        /// Held as a string in C# but stored as a BSON ObjectId, so assigned values must be valid
        /// 24-character hex ids.
        /// </summary>
        [BsonId, BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }
        [BsonRequired]
        public int FipeId { get; set; }
        [BsonRequired]
        public string FipeKey { get; set; }
        [BsonRequired]
        public int FipeOrder { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        /// <summary>
        /// Every field here is BsonRequired, so a document missing any of them, including this
        /// flag, fails to deserialize.
        /// </summary>
        [BsonRequired]
        public bool NotFipe { get; set; }
        [BsonRequired]
        public int Type { get; set; }

        [BsonRequired]
        public List<FipeModel> Models { get; set; }

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }

    public class FipeModel
    {
        [BsonRequired]
        public int FipeId { get; set; }
        [BsonRequired]
        public string FipeKey { get; set; }
        [BsonRequired]
        public string Name { get; set; }
    }
}
