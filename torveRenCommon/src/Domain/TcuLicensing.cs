/*
 * Maps a TCU license to a MongoDB document and to Newtonsoft JSON, passing each ObjectId property
 * through ObjectIdConverter for JSON. The key, creation date, creator, owner, duration, status and
 * renewal flag are BsonRequired. The activation, device binding, revocation, expiration,
 * notification and user fields are nullable and left out of the document while null. Dates carry
 * UTC options, and the Portuguese Description attributes label each field.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Numerics;

namespace _torveRen.Common.Domain
{
    public class TcuLicensing
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [Description("Número-Chave da licença")]
        public string KeyNumber { get; set; }

        [BsonRequired]
        [Description("Data da criação da licença")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationDateTime { get; set; }

        [BsonRequired]
        [Description("ID_User do criador da licença - colaborador da Orvantek")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Creator { get; set; }

        [BsonRequired]
        [Description("CompanyId do aquisitor da licença")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Ownership { get; set; }

        /// <summary>
        /// Stored as a plain int with no range check in this class.
        /// </summary>
        [BsonRequired]
        [Description("Duração da licença em meses")]
        public int Duration { get; set; }

        /// <summary>
        /// No BsonRepresentation here, so the status is stored as the enum's numeric value;
        /// reordering or renumbering EnumTcuLicensingStatus members changes what existing documents
        /// mean.
        /// </summary>
        [BsonRequired]
        [Description("Status da licença")]
        public EnumTcuLicensingStatus Status { get; set; }

        [BsonRequired]
        [Description("Se é renovação")]
        public bool IsRenovation { get; set; }

        [BsonIgnoreIfNull]
        [Description("Se é licença de teste")]
        public bool IsPoc { get; set; }

        /// <summary>
        /// The activation fields stay null until filled; absent elements read back as null.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Data e horário da ativação da licença")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ActivationDateTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("ID_User de quem ativou a licença - inseriu a hash no sistema")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ActivationExecutor { get; set; }

        [BsonIgnoreIfNull]
        [Description("DeviceId da máquina vinculada à licença")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DeviceId { get; set; }

        /// <summary>
        /// A 15-digit IMEI fits in a long; as a number, any leading zero is not kept.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Imei da TCU presente na máquina vincula à licença")]
        public long? Imei { get; set; }

        /// <summary>
        /// Kept as a string rather than a number.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("ICCID do Sim Card da TCU presente na máquina vincula à licença")]
        public string Iccid { get; set; }

        [BsonIgnoreIfNull]
        [Description("Data e horário da revogação da licença")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? RevokingDateTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("ID_User de quem revogou/cancelou a licença")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? RevokingExecutor { get; set; }

        /// <summary>
        /// Stored on its own; nothing in this class derives it from CreationDateTime or Duration.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Data e horário da expiração da licença")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ExpirationDateTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("Observação Licença revogada")]
        public string RevokeReason { get; set; }

        [BsonIgnoreIfNull]
        [Description("Data e horário da última notificação enviada por e-mail")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastEmailNotification { get; set; }

        [BsonIgnoreIfNull]
        [Description("UserId vinculado à licença")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? UserId { get; set; }
    }
}
