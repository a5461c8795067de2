using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// History entry shared by lubricant, supply and fuel receipt records. DateTime is stored as
    /// UTC. LocalDateTime is computed on each read in South America Standard Time and is never
    /// persisted. UserId is an ObjectId here, while ConvoyControl keeps user ids as strings, so
    /// values must be converted when they are copied between the two.
    /// </summary>
    public class ConvoyControlTimeLine{
        /// <summary>
        /// Obtém ou define o Id do usuário
        /// </summary>
        [BsonRequired]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do usuário
        /// </summary>
        [BsonRequired]
        public string UserName { get; set; }

        /// <summary>
        /// Obtém ou define a descrição
        /// </summary>
        [BsonRequired]
        public string Description { get; set; }

        /// <summary>
        /// Obtém ou define o horário di historico
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Obtém o horário local do historico
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime => DateTimeUtil.ToLocal( DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME );
    }
}
