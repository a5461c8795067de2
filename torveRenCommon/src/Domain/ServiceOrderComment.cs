using System;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
   
    /// <summary>
    /// Comentário
    /// </summary>
    public class ServiceOrderComment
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
        public string Comment { get; set; }

        /// <summary>
        /// UTC DateTime da ação
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }


        /// <summary>
        /// Hora local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime { get => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

    }
}
