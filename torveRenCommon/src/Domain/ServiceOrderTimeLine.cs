using System;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Linha do tempo
    /// </summary>
    public class ServiceOrderTimeLine
    {
        /// <summary>
        /// Usuário que realizou a ação
        /// </summary>
        [BsonRequired]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Nome do usuário
        /// </summary>
        [BsonRequired]
        public string UserName { get; set; }

        /// <summary>
        /// Descrição
        /// </summary>
        [BsonRequired]
        public string Description { get; set; }

        /// <summary>
        /// UTC DateTime da ação
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Hora local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime { get => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
    }
}
