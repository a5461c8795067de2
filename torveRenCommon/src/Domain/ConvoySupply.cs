using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Supply entry embedded in a convoy record. The delivered amount is not stored; it is derived
    /// from the Items readings. Gallon and equipment types are kept as id plus name pairs, so the
    /// names are copies that can go stale if the source record is renamed.
    /// </summary>
    public class ConvoySupply{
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
        /// Obtém ou define o Id do dispositivo alvo
        /// </summary>
        [BsonIgnoreIfNull]
        public string TargetDeviceId { get; set; }

        /// <summary>
        /// Obtém ou define o Nome do dispositivo alvo
        /// </summary>
        [BsonIgnoreIfNull]
        public string TargetDeviceName { get; set; }

        /// <summary>
        /// Obtém ou define o Id do tipo de equipamento
        /// </summary>
        [BsonIgnoreIfNull]
        public string EquipmentTypeId { get; set; }

        /// <summary>
        /// Obtém ou define o Nome do tipo de equipamento
        /// </summary>
        [BsonIgnoreIfNull]
        public string EquipmentTypeName { get; set; }


        /// <summary>
        /// Obtém ou define o Id da unidade de medida do galão
        /// </summary>
        [BsonIgnoreIfNull]
        public string GallonTypeId { get; set; }


        /// <summary>
        /// Obtém ou define o Nome da unidade de medida do galão
        /// </summary>
        [BsonIgnoreIfNull]
        public string GallonTypeName { get; set; }

        /// <summary>
        /// Obtém ou define a lista de itens
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ConvoyItem> Items { get; set; }

        /// <summary>
        /// Obtém a quantidade entregue (diesel inicial menos diesel final)
        /// </summary>
        [BsonIgnore]
        public double Amount { get => ( Items?.FirstOrDefault( x => x.ItemType == EnumConvoyItemType.InitialDiesel )?.Value ?? 0 )
                                - ( Items?.FirstOrDefault( x => x.ItemType == EnumConvoyItemType.FinalDiesel )?.Value ?? 0 ); }

        /// <summary>
        /// Obtém ou define o endereço de origem do suprimento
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
