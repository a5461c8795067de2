/*
 * Holds an invoice amount and its net amount in cents, and derives the retained difference and
 * pt-BR strings for all three without the currency symbol.
 */
using System;
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using _torveRen.Setup;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class BillInvoice
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int Value { get; set; }

        public int NetValue { get; set; }

        /// <summary>
        /// Value minus NetValue, so 10000 and 9500 give 500, which RetentionValueFormatted shows as
        /// 5,00. The result is negative if NetValue exceeds Value.
        /// </summary>
        [BsonIgnore]
        public int RetentionValue
        {
            get
            {
                return this.Value - this.NetValue;
            }
        }

        /// <summary>
        /// A flag kept only in memory; it is never stored or read back.
        /// </summary>
        [BsonIgnore]
        public bool IgnoreOnInsertion { get; set; }

        /// <summary>
        /// Lowercasing before Replace lets the "r$" symbol be stripped; all three formatted
        /// properties follow this pattern.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted
        {
            get
            {
                return (this.Value / 100M).ToString(@"C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).ToLower().Replace("r$", string.Empty);
            }
        }

        [BsonIgnore]
        public string NetValueFormatted
        {
            get
            {
                return (this.NetValue / 100M).ToString(@"C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).ToLower().Replace("r$", string.Empty);
            }
        }

        [BsonIgnore]
        public string RetentionValueFormatted
        {
            get
            {
                return (this.RetentionValue / 100M).ToString(@"C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).ToLower().Replace("r$", string.Empty);
            }
        }
    }
}
