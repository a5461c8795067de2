using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using System;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Domain ContractTermService.Class
    /// </summary>
    [Obsolete]
    public class ContractTermService{
        /// <summary>
        /// Month of the service
        /// </summary>
        [BsonRequired]
        public int Month { get; set; }

        /// <summary>
        /// Value of the product
        /// </summary>
        [BsonRequired]
        public int Value { get; set; }

        /// <summary>
        /// Integration-ignore - Format the value of the products
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted { get => Utilities.Convert.ToMoney( Value, true ); }

        /// <summary>
        /// Quantity of the product
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public int Quantity{ get; set; }
    }
}
