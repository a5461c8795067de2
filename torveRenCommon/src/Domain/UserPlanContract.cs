/*
 * A contract reference embedded in UserPlan and UserPlanHistory, holding the contract ID, term
 * code, number and type, with the type stored as an Int32. TypeFormatted turns the type into a
 * Portuguese display label.
 */
using Newtonsoft.Json;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using System;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Domain
{
    public class UserPlanContract
    {
        [BsonRequired]
        public ObjectId ContractId { get; set; }
        [BsonRequired]
        public long TermCode { get; set; }
        [BsonRequired]
        public string Number { get; set; }
        [BsonRequired]
        [BsonRepresentation(BsonType.Int32)]
        public EnumContractType Type { get; set; }
        /// <summary>
        /// Several types share one label: all three LENDING kinds map to "Comodato", and both
        /// PURCHASE kinds map to "Compra". Any other value, including a newly added
        /// EnumContractType member, throws an Exception on read. A new member therefore needs a
        /// case here before anything displays its label.
        /// </summary>
        [BsonIgnore]
        public string TypeFormatted
        {
            get
            {
                switch (this.Type)
                {
                    case EnumContractType.LENDING:
                    case EnumContractType.LENDING_MONITORING:
                    case EnumContractType.LENDING_MOVIDA:
                        return "Comodato";
                    case EnumContractType.SERVICE:
                        return "Serviço";
                    case EnumContractType.TEST:
                        return "Teste";
                    case EnumContractType.PURCHASE:
                    case EnumContractType.PURCHASE_MOBILE_SATELITAL:
                        return "Compra";
                    default:
                        throw new Exception("Contract Type not found: " + this.Type);
                }
            }
        }
    }
}
