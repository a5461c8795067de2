/*
 * Maps one beacon emission interval, linking a device and a driver, to a MongoDB document and
 * JSON. Start and End are stored in UTC. LocalStart and LocalEnd are computed from them on each
 * read and are never persisted. DriverName is also not persisted, so it stays empty after loading
 * unless a caller sets it.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using _torveRen.Common.Utilities;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class DeviceBeaconLog
    {

        #region [ Properties ]

        /// <summary>
        /// The Id is stored as the document's ObjectId key but is left out of JSON, so JSON
        /// round-trips carry no identifier.
        /// </summary>
        [BsonId]
        [JsonIgnore]
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id
        { get; set; }

        /// <summary>
        /// The value must be a valid ObjectId string for BSON serialization to succeed, and a
        /// document missing this element fails to deserialize.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.ObjectId)]
        [Description("Id do rastreador")]
        public string DeviceId
        { get; set; }

        [BsonRequired]
        [BsonRepresentation(BsonType.ObjectId)]
        [Description("Id do motorista")]
        public string DriverId
        { get; set; }

        [BsonIgnore]
        public string DriverName
        { get; set; }

        /// <summary>
        /// Stored as UTC, so the value is read back with Kind set to Utc.
        /// </summary>
        [BsonRequired]
        [Description("Data de inicio da emissão do beacon")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime Start
        { get; set; }

        [BsonIgnore]
        public DateTime LocalStart
        {
            // Has no setter and is recomputed from Start on every read.
            get { return DateTimeUtil.ToLocal(this.Start, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        [BsonRequired]
        [Description("Data de fim da emissão do beacon")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime End
        { get; set; }

        [BsonIgnore]
        public DateTime LocalEnd
        {
            get { return DateTimeUtil.ToLocal(this.End, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        [BsonRequired]
        [Description("Indicativo que o bluetooth esta ativo")]
        public bool BluetoothActive
        { get; set; }

        [BsonRequired]
        [Description("Menssagem que está sendo enviada")]
        public string Message
        { get; set; }

        /// <summary>
        /// Left out of the document when null, unlike the required fields.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Informações de configuração do beacon")]
        public string Setting
        { get; set; }

        [BsonRequired]
        [Description("Informações do smartphone")]
        public string Information
        { get; set; }
        #endregion
    }
}
