using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Contrato de locação
    /// </summary>
    public class ServiceOrderContract
    {
        /// <summary>
        /// Id do contrato
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId ContractId { get; set; }

        /// <summary>
        /// Id da filial
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId? BranchId { get; set; }

        /// <summary>
        /// Nome da filial
        /// </summary>
        [BsonIgnoreIfNull]
        public string BranchName { get; set; }

        /// <summary>
        /// Número do contrato formatado
        /// </summary>
        [BsonIgnoreIfNull]
        public string NumberFormatted { get; set; }

        /// <summary>
        /// Termos do contrato
        /// </summary>
        [BsonIgnoreIfNull]
        public ContractTerm Term { get; set; }

        /// <summary>
        /// Exclusão de produtos
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Code list")]
        public List<int> ExcludeProduct { get; set; }

        /// <summary>
        /// Tipo do contrato
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(MongoDB.Bson.BsonType.String)]
        public EnumContractType Type { get; set; }

        /// <summary>
        /// Descrição do tipo de contrato
        /// </summary>
        [BsonIgnore]
        public string TypeFormatted
        {
            // Unlike the other labels in these records, an unknown contract type does not throw.
            // It falls through to a fallback text, so a new EnumContractType member still
            // displays, but with the fallback label until a case is added. Code that needs to tell
            // a real label from the fallback has to compare against that text.
            get
            {
                switch (Type)
                {
                    case EnumContractType.LENDING: return "Comodato";
                    case EnumContractType.LENDING_MONITORING: return "Comodato com Monitoramento";
                    case EnumContractType.LENDING_MOVIDA: return "Comodato (Movida)";
                    case EnumContractType.PURCHASE: return "Compra";
                    case EnumContractType.PURCHASE_MOBILE_SATELITAL: return "Compra potátil satelital";
                    case EnumContractType.SERVICE: return "Serviço";
                    case EnumContractType.TEST: return "Teste";
                    // Any type without its own case, including values added to the enum later,
                    // shows this text.
                    default: return "Tipo não encontrado!";
                }
            }
        }
    }
}
