using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Per-user income or expense category; ID_User scopes it to its owner.
    /// </summary>
    public class TransactionCategory
    {
        [BsonId]
        public ObjectId ID { get; set; }

        [BsonIgnore]
        public string ID_String => this.ID.ToString();

        [BsonRequired]
        public ObjectId ID_User { get; set; }

        /// Nome da categoria da transação (ex.: Combustível)
        [BsonRequired]
        public string Name { get; set; }

        /// Subcategorias contidas na categoria (ex.: Gasolina, Diesel, Etanol)
        [BsonIgnoreIfNull]
        public string SubCategories { get; set; }

        /// Indica se a categoria se refere a créditos ou débitos
        [BsonIgnoreIfNull]
        public bool IsCredit { get; set; }

        // Indica a categoria não deve ser levada em conta no balanço
        [BsonIgnoreIfNull]
        public bool DoNotAccount { get; set; }        

        /// <summary>
        /// Stored in UTC; convert before showing.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }
}
