using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Domain ContractTermProduct.Class
    /// </summary>
    [Obsolete]
    public class ContractTermProduct{
        #region Properties

        /// <summary>
        /// Code of the product
        /// </summary>
        [BsonIgnoreIfNull]
        public string Code { get; set; }
        
        /// <summary>
        /// NCM of the product
        /// </summary>
        [BsonIgnoreIfNull]
        public string Ncm{ get; set; }

        /// <summary>
        /// Name of the product
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// List optionals
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation( BsonType.Int32 )]
        public List<EnumProductOptional> Optional { get; set; }

        /// <summary>
        /// Value of the product
        /// </summary>
        [BsonRequired]
        public int Value { get; set; }

        /// <summary>
        /// Integration-ignore - Format the value of the product
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted { get => Utilities.Convert.ToMoney( Value, true ); }

        /// <summary>
        /// Quantity of the product
        /// </summary>
        [BsonIgnoreIfNull]
        public int Quantity { get; set; }

        #endregion
    }
}
