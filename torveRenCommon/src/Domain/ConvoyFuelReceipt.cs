using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Fuel receipt entry embedded in a convoy record. CreationTime is nullable, and
    /// LocalCreationTime returns null when it is null. BsonIgnoreIfNull has no effect on the
    /// non-nullable doubles (Amount, Latitude, Longitude), so they are always written and default
    /// to 0 when unset. A 0 coordinate therefore cannot be told apart from a missing one.
    /// TankReceived keeps the old numeric value for reading older documents; new data goes in
    /// NewTankReceived as a string.
    /// </summary>
    public class ConvoyFuelReceipt{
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
        /// Obtém ou define o Id do abastecedor
        /// </summary>
        [BsonIgnoreIfNull]
        public string ProviderId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do abastecedor
        /// </summary>
        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }

        /// <summary>
        /// Obtém ou define o Id do combustível
        /// </summary>
        [BsonIgnoreIfNull]
        public string ProductId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do combustível
        /// </summary>
        [BsonIgnoreIfNull]
        public string ProductName { get; set; }

        /// <summary>
        /// Obtém ou define os dados da NFSe de abastecimento
        /// </summary>
        [BsonIgnoreIfNull]
        public ReceiptNFSe Nfse { get; set; }

        /// <summary>
        /// Obtém ou define o valor do tanque reabastecido
        /// </summary>
        [Obsolete]
        public double TankReceived { get; set; }

        /// <summary>
        /// Obtém ou define o novo valor do tanque reabastecido
        /// </summary>
        [BsonIgnoreIfNull]
        public string NewTankReceived { get; set; }

        /// <summary>
        /// Obtém ou define o valor
        /// </summary>
        [BsonIgnoreIfNull]
        public double Amount { get; set; }

        /// <summary>
        /// Obtém ou define o responsável
        /// </summary>
        [BsonIgnoreIfNull]
        public string Responsible { get; set; }

        /// <summary>
        /// Obtém ou define o endereço de abastecimento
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

    /// <summary>
    /// Invoice number and image reference attached to a fuel receipt. Either field may be absent
    /// from the stored document.
    /// </summary>
    public class ReceiptNFSe{
        /// <summary>
        /// Obtém ou define o número da nfse
        /// </summary>
        [BsonIgnoreIfNull]
        public string Number { get; set; }

        /// <summary>
        /// Obtém ou define a URI da imagem da nfse
        /// </summary>
        [BsonIgnoreIfNull]
        public string ImageUri { get; set; }
    }
}
