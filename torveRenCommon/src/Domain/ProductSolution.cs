/*
 * MongoDB-mapped bundle of product items whose price is never stored but summed from its items on
 * each read. The currency text, product list, local creation time and type description are also
 * derived on read, and BsonIgnore keeps them out of the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class ProductSolution
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public int Code { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Features { get; set; }

        /// <summary>
        /// Sums every item's Value on each read, so an empty list gives 0 and a null Products
        /// throws from LINQ Sum.
        /// </summary>
        [BsonIgnore]
        public int Value => Products.Sum(x => x.Value);

        /// <summary>
        /// Value is read as hundredths: 12345 becomes 123.45, shown with pt-BR currency rules (real
        /// symbol, comma decimal separator). The decimal cast before dividing keeps the cents that
        /// integer division would drop.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted => ((decimal)Value / 100).ToString("C", System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat);

        [BsonRequired]
        public List<ProductItem> Products { get; set; }

        /// <summary>
        /// Joins item names with ", " in list order.
        /// </summary>
        [BsonIgnore]
        public string ProductsFormatted => string.Join(", ", Products.Select(x => x.Name));

        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull]
        public SolutionType Type { get; set; }

        [BsonIgnore]
        public string TypeName => Type.GetDescription();
    }
}
