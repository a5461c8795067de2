using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Convoy record with its approval workflow. The status moves through PENDING_MANAGER and
    /// PENDING_COORDINATOR to REJECTED or FINISHED, and each step stores its own UTC timestamp. All
    /// DateTime fields are persisted as UTC. Each Local* property converts to South America
    /// Standard Time on every read and is never stored. StatusFormatted throws for any
    /// EnumConvoyStatus value not listed in its switch, so adding a status to the enum means adding
    /// a label there too. Otherwise, any read of StatusFormatted (for example, during JSON
    /// serialization) will fail. Lubricants, Supplies and Receipts are omitted from the document
    /// when they are null, so readers must treat a null list the same as an empty one.
    /// </summary>
    public class ConvoyControl{
        /// <summary>
        /// Obtém ou define o Id
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Obtém ou define o Id do dispositivo
        /// </summary>
        [BsonRequired]
        public string DeviceId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do dispositivo
        /// </summary>
        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        /// <summary>
        /// Obtém ou define o Id do usuário
        /// </summary>
        [BsonRequired]
        public string UserId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do usuário
        /// </summary>
        [BsonIgnoreIfNull]
        public string UserName { get; set; }

        /// <summary>
        /// Obtém ou define o Id do motorista
        /// </summary>
        [BsonRequired]
        public string DriverId { get; set; }

        /// <summary>
        /// Obtém ou define o nome do motorista
        /// </summary>
        [BsonIgnoreIfNull]
        public string DriverName { get; set; }

        /// <summary>
        /// Obtém ou define o usuário que atualizou o registro
        /// </summary>
        [BsonIgnoreIfNull]
        public string UpdateUserName { get; set; }

        /// <summary>
        /// Obtém ou define a lista de lubrificantes
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ConvoyLubricant> Lubricants { get; set; }

        /// <summary>
        /// Obtém ou define a lista de suprimentos
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ConvoySupply> Supplies { get; set; }

        /// <summary>
        /// Obtém ou define a lista de recebimentos
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ConvoyFuelReceipt> Receipts { get; set; }

        /// <summary>
        /// Obtém ou define o status
        /// </summary>
        [BsonRequired]
        public EnumConvoyStatus Status { get; set; }

        /// <summary>
        /// Integration-ignore - Obtém o status formatado
        /// </summary>
        [BsonIgnore]
        public string StatusFormatted { get => Status switch{
            EnumConvoyStatus.PENDING_MANAGER => "Pendente Gerente",
            EnumConvoyStatus.PENDING_COORDINATOR => "Pendente Gestor",
            EnumConvoyStatus.REJECTED => "Rejeitado",
            EnumConvoyStatus.FINISHED => "Aprovado",
            _ => throw new Exception( "Status not found: " + Status.ToString() ),
        }; }

        /// <summary>
        /// Obtém ou define o UTC da data de rejeição do status
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime? RejectedStatusTime { get; set; }

        /// <summary>
        /// Integration-ignore - Obtém o local da data de rejeição do status
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalRejectedStatusTime { get => RejectedStatusTime != null ? DateTimeUtil.ToLocal( (DateTime)RejectedStatusTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME ) : null; }

        /// <summary>
        /// Obtém ou define o UTC da data de aprovação do coordenador
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime? CoordinatorApprovalDate { get; set; }

        /// <summary>
        /// Integration-ignore - Obtém o local da data de aprovação do coordenador
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCoordinatorApprovalDate { get => CoordinatorApprovalDate != null ? DateTimeUtil.ToLocal( (DateTime)CoordinatorApprovalDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME ) : null; }

        /// <summary>
        /// Obtém ou define o UTC da data de aprovação do gerente
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime? ManagerApprovalDate { get; set; }

        /// <summary>
        /// Integration-ignore - Obtém o local da data de aprovação do gerente
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalManagerApprovalDate { get => ManagerApprovalDate != null ? DateTimeUtil.ToLocal( (DateTime)ManagerApprovalDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME ) : null; }

        /// <summary>
        /// Obtém ou define o UTC do horário de criação
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Integration-ignore - Obtém o horário de criação local
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCreationTime { get => DateTimeUtil.ToLocal( CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME ); }

        /// <summary>
        /// Obtém ou define o UTC do horário de finalização
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions( Kind = DateTimeKind.Utc )]
        public DateTime? FinishedTime { get; set; }

        /// <summary>
        /// Integration-ignore - Obtém o horário de finalização local
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalFinishedTime { get => FinishedTime != null ? DateTimeUtil.ToLocal( (DateTime)FinishedTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME ) : null; }
    }
}
