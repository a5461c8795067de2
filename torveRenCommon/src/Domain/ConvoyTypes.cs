using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Convoy Unit Domain.Class
    /// </summary>
    public class ConvoyTypes{
        /// <summary>
        /// Obtém ou define o Id do tipo de equipamento
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Obtém ou define o tipo da unidade
        /// </summary>
        [BsonRequired]
        public EnumConvoyTypes type { get; set; }

        /// <summary>
        /// UserId of who registered this convoy's unit
        /// </summary>
        [BsonRequired]
        public string UserId;

        /// <summary>
        /// Name of the convoy's unit
        /// </summary>
        [BsonRequired]
        public string Name;

        /// <summary>
        /// Username of who updated the convoy's unit
        /// </summary>
        [BsonIgnoreIfNull]
        public string UpdateUserName;
    }
}
