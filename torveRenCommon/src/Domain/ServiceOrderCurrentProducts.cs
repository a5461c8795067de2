using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Produtos atuais
    /// </summary>
    public class ServiceOrderCurrentProducts
    {
        /// <summary>
        /// Status
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(MongoDB.Bson.BsonType.String)]
        public EnumServiceOrderReturnStatus Status { get; set; }

        /// <summary>
        /// Nome do status
        /// </summary>
        [BsonIgnore]
        public string StatusName
        {
            // Label for the return status of a device at the client, computed on each read and not
            // stored.
            get
            {
                // Four statuses have labels. Any other EnumServiceOrderReturnStatus value,
                // including one added later, makes this getter throw, so a new member needs a case
                // here before records with it are read.
                switch (Status)
                {
                    case EnumServiceOrderReturnStatus.AWAITING:
                        return "Aguardando retorno";
                    case EnumServiceOrderReturnStatus.DO_NOT_RETURN:
                        return "Não retornar";
                    case EnumServiceOrderReturnStatus.RETURNED:
                        return "Retornado";
                    case EnumServiceOrderReturnStatus.IN_USE:
                        return "Em uso";
                    default:
                        // The message carries the enum value so the unmapped status can be seen in
                        // the error.
                        throw new Exception($"Status not found Status.{Status}");
                }
            }
        }
        /// <summary>
        /// Pedestal, Pedestal mini, Sensor de abertura
        /// </summary>
        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        /// <summary>
        /// Número serial
        /// </summary>
        [BsonIgnoreIfNull]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Sensor de abertura
        /// </summary>
        [BsonIgnoreIfNull]
        public string SensorSerialNumberOne { get; set; }

        /// <summary>
        /// Sensor de abertura
        /// </summary>
        [BsonIgnoreIfNull]
        public string SensorSerialNumberTwo { get; set; }

        /// <summary>
        /// Iccid da operadora
        /// </summary>
        [BsonIgnoreIfNull]
        public string Iccid { get; set; }

        /// <summary>
        /// Nome da operadora
        /// </summary>
        [BsonIgnore]
        public string ProviderName { get => ProviderTelecom.GetName(Iccid); }

        /// <summary>
        /// Acessórios Ex: Antena 8dBi, Antena 8dBi Novotel, Bateria 3.7V 2600mAh Reator de luz Reator de aterramento, Protetor USB Compata
        /// </summary>
        [BsonIgnoreIfNull]
        public List<KeyValuePair<string, string>> Accessories { get; set; }

        /// <summary>
        /// Acessórios Ex: Antena 8dBi, Antena 8dBi Novotel, Bateria 3.7V 2600mAh Reator de luz Reator de aterramento, Protetor USB Compata
        /// </summary>
        [BsonIgnore]
        public string AccessoriesFormatted { get => Accessories == null ? string.Empty : string.Join(", ", Accessories.Select(x => x.Key + " " + x.Value)); }
    }
}
