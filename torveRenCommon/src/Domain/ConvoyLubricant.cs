using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Lubricant entry embedded in a convoy record. It carries its own device reference and change
    /// history, separate from the parent ConvoyControl. Items may be null. Latitude and Longitude
    /// are non-nullable, so they are always written and read as 0 when never set.
    /// </summary>
    public class ConvoyLubricant{
        /// <summary>
        /// Obtém ou define o Id
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Obtém ou define o UTC do horário de criação
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime? CreationTime { get; set; }

        /// <summary>
        /// Integration-ignore - Obtém o horário de criação local
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCreationTime { get => CreationTime != null ? DateTimeUtil.ToLocal( (DateTime)CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME ) : null; }

        /// <summary>
        /// Obtém ou define o Id do dispositivo
        /// </summary>
        [BsonIgnoreIfNull]
        public string DeviceId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do dispositivo
        /// </summary>
        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        /// <summary>
        /// Obtém ou define o Id do tipo de lubrificante
        /// </summary>
        [BsonIgnoreIfNull]
        public string LubricantTypeId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do tipo de lubrificante
        /// </summary>
        [BsonIgnoreIfNull]
        public string LubricantTypeName { get; set; }

        /// <summary>
        /// Obtém ou define a lista de itens
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ConvoyItem> Items { get; set; }

        /// <summary>
        /// Obtém ou define a origem do lubrificante
        /// </summary>
        [BsonIgnoreIfNull]
        public string Origin { get; set; }

        /// <summary>
        /// Obtém ou define o endereço de origem do lubrificante
        /// </summary>
        [BsonIgnoreIfNull]
        public string Address { get; set; }

        /// <summary>
        /// Obtém ou define a latitude do veículo quanto da abertura do comboio
        /// </summary>
        [BsonIgnoreIfNull]
        public double Latitude { get; set; }

        /// <summary>
        /// Obtém ou define a longitude do veículo quanto da abertura do comboio
        /// </summary>
        [BsonIgnoreIfNull]
        public double Longitude { get; set; }

        /// <summary>
        /// Obtém ou define a timeline de histórico das alterações
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ConvoyControlTimeLine> TimeLine { get; set; }
    }
}
