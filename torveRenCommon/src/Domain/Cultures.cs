using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Domain Cultures.Class
    /// Cultures by producer/owner
    /// </summary>
    public class Cultures{
        /// <summary>
        /// ID of the culture
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Producer/Owner of the culture
        /// </summary>
        [BsonRequired]
        [Description( "Producer" )]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Name of the culture
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// List of hybrids of the culture
        /// Hybrid is a cultivar
        /// </summary>
        [BsonIgnoreIfNull]
        public List<CultureHybrid> Hybrids { get; set; }

        /// <summary>
        /// Datetime of creation
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Integration-ignore - Id of the cultures as string
        /// </summary>
        [BsonIgnore]
        public string Id_String { get => Id.ToString(); set => Id = ObjectId.Parse( value ); }
    }

    /// <summary>
    /// Hybrid is a cultivar
    /// </summary>
    public class CultureHybrid{
        /// <summary>
        /// ID of the hybrid
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Integration-ignore - Id of the hybrid as string
        /// </summary>
        [BsonIgnore]
        public string Id_String { get => Id.ToString(); set => Id = ObjectId.Parse( value ); }

        /// <summary>
        /// Name of the hybrid
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// Optional customized features of the hybrid
        /// </summary>
        [BsonIgnoreIfNull]
        public string Features { get; set; }

    }
}
