using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Request history for a Tcu, keyed by Imei. RequestDateTime is stored as UTC and read back
    /// with Kind Utc. Id and UserRequest go through ObjectIdConverter in JSON. Reading a document
    /// that lacks Imei, RequestDateTime, UserRequest or Description throws.
    /// </summary>
    public class HistoryRequest
    {
        /// <summary>
        ///   <para>Id de histórico de solicitação</para>
        /// </summary>
        [BsonId()]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        /// <summary>
        /// <para>Imei da Tcu</para>
        /// </summary>
        [BsonRequired()]
        [Description("Imei da Tcu")]
        public long Imei { get; set; }

        /// <summary>
        /// <para>Data da solicitação</para>
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonRequired()]
        [Description("Data da solicitação")]
        public DateTime RequestDateTime { get; set; }

        /// <summary>
        /// <para>Emetido por</para>
        /// </summary>
        [BsonRequired()]
        [Description("Id de quem solicitou")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? UserRequest { get; set; }

        /// <summary>
        /// <para>Descrição da operação</para>
        /// </summary>
        [BsonRequired()]
        [Description("Descrição do registro")]
        public string Description { get; set; }

        /// <summary>
        /// <para>Cancelamento</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Cancelamento/Ativação")]
        public bool IsCancel { get; set; }

    }
}
