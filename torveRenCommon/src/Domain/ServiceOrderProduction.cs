using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Produto em comodato
    /// </summary>
    public class ServiceOrderProduction
    {
        /// <summary>
        /// O Id e a data onde é gerado a ordem de serviço
        /// </summary>
        [BsonRequired]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Ano onde se criou a ordem de serviço
        /// </summary>
        [BsonRequired]
        public int Year { get; set; }

        /// <summary>
        /// Numerador onde se criou a ordem de serviço
        /// </summary>
        [BsonRequired]
        public int Number { get; set; }

        /// <summary>
        /// Controle de versão
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Version { get; set; }

        /// <summary>
        /// Id da ordem de serviço formatada
        /// ObjectId + "-" + Versão = 0000004499-3
        /// </summary>
        [BsonIgnore]
        public string VersionId { get => ($"{Id}{(this.Version == null ? "" : $"-{Version.Value}")}"); }

        /// <summary>
        /// Número da ordem de serviço formatada
        /// Ano + Número + "." + Versão
        /// </summary>
        [BsonIgnore]
        public string NumberFormatted { get => $"{Year}{Number.ToString().PadLeft(5, '0')}{(Version.HasValue ? "." + Version.ToString() : "")}"; }

        /// <summary>
        /// Ids do fatura na primavera
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("KeyValueData<id, name>")]
        public List<KeyValueData<string, string>> Invoices { get; set; }

        /// <summary>
        /// Provedor onde está o produto ex.: CLARO, ARQIA, ESEYE, OUTROS.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumProductOrderProvider Provider { get; set; }

        /// <summary>
        /// Provedor onde está o produto ex.: CLARO, ARQIA, ESEYE, OUTROS.
        /// </summary>
        [BsonIgnore]
        public string ProviderFormatted
        {
            // Label built on each read and never stored, so changing the text only changes what is
            // shown. Only ARQIA, ESEYE and CLARO have a label. Any other value of
            // EnumProductOrderProvider, including one added to the enum later, makes this getter
            // throw. Code that reads ProviderFormatted on such a record will fail rather than show
            // a blank.
            get
            {
                switch (Provider)
                {
                    case EnumProductOrderProvider.ARQIA:
                        return "Arqia";
                    case EnumProductOrderProvider.ESEYE:
                        return "Eseye";
                    case EnumProductOrderProvider.CLARO:
                        return "Claro";
                    default:
                        // The message includes the enum member name so the unmapped provider can
                        // be identified from the error.
                        throw new Exception($"EnumProductOrderProvider.{Provider} not found.");
                }
            }
        }

        /// <summary>
        /// Status da orderm de serviço
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumProductOrderStatus Status { get; set; }

        /// <summary>
        /// Formata a send para exibição no sistema
        /// </summary>
        [BsonIgnore]
        public string StatusFormatted
        {
            // Each status value maps to a fixed Portuguese label shown in the system. A status
            // added to EnumProductOrderStatus without a case here makes this getter throw for
            // every order in that status. Add the case together with the enum member.
            get
            {
                switch (Status)
                {
                    case EnumProductOrderStatus.REVIEW:
                        return "Revisar envio";
                    case EnumProductOrderStatus.SEPARATE_PRODUCT:
                        return "Separar produto";
                    case EnumProductOrderStatus.CONFIGURE_PRODUCT:
                        return "Configurar produto";
                    case EnumProductOrderStatus.TEST_PRODUCT:
                        return "Testar produto";
                    case EnumProductOrderStatus.PACKING_PRODUCT:
                        return "Embalar produto";
                    case EnumProductOrderStatus.ISSUE_INVOICE:
                        return "Emitir nota fiscal";
                    case EnumProductOrderStatus.SHIP_PRODUCT:
                        return "Enviar produto";
                    case EnumProductOrderStatus.IN_TRANSIT:
                        return "Em transito";
                    case EnumProductOrderStatus.FINISHED:
                        return "Finalizado";
                    default:
                        // Reached only by a Status value that has no case above.
                        throw new Exception($"EnumProductOrderStatus.{Status} not found.");
                }
            }
        }

        /// <summary>
        /// Endereço de envio
        /// </summary>
        [BsonIgnoreIfNull]
        public string ShipmentAddress { get; set; }

        /// <summary>
        /// Observações de envio
        /// </summary>
        [BsonIgnoreIfNull]
        public string ShipmentObservation { get; set; }

        /// <summary>
        /// Correios, transportadora ou retirada
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumShipmentType? ShipmentType { get; set; }

        /// <summary>
        /// Correios, transportadora ou retirada
        /// </summary>
        [BsonIgnore]
        public string ShipmentTypeFormatted
        {
            // Label for how the product is shipped, or an empty string when no shipment type is
            // set.
            get
            {
                // ShipmentType is nullable and left out of the document when null. A missing value
                // returns an empty label instead of throwing, so only a set but unmapped value
                // reaches the default branch.
                if (!ShipmentType.HasValue)
                    return string.Empty;

                // Each of the four known shipment types has its own label. A new EnumShipmentType
                // member needs a case here, or reading the label throws.
                switch (ShipmentType)
                {
                    case EnumShipmentType.POST_OFFICE:
                        return "Correios";
                    case EnumShipmentType.SHIPPING_COMPANY:
                        return "Transportadora";
                    case EnumShipmentType.WITHDRAWAL:
                        return "Retirada";
                    case EnumShipmentType.STOCK:
                        return "Estoque Técnico";
                    default:
                        throw new Exception($"EnumShipmentType.{Status} not found.");                                                        
                }
            }
        }

        /// <summary>
        /// Hora local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalStartTime { get => Id.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

        /// <summary>
        /// Fim do serviço UTC
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Fim do serviço Local
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalEndTime { get => EndTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

        /// <summary>
        /// Número de serie Como serial, ICC da operadora, Sensor de abertura
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> SerialNumbers { get; set; }

        /// <summary>
        /// Lista de anexos
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }
    }
}
