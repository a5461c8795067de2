/*
 * Pairs a device's fleet and serial with an amount in cents for billing, plus a display string for
 * that amount.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Setup;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class BillDevice
    {
        [BsonIgnoreIfNull]
        public string Description { get; set; }

        public string Fleet { get; set; }

        public string Serial { get; set; }

        public int Value { get; set; }

        [BsonIgnore]
        public Device Device { get; set; }

        /// <summary>
        /// Divides the cents by 100 and formats the result as pt-BR currency, so 12345 shows as
        /// 123,45. Lowercasing first lets the "r$" symbol be removed.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted
        {
            get
            {
                return (this.Value / 100M).ToString(@"C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).ToLower().Replace("r$", string.Empty);
            }
        }
    }
}
