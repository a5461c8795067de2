/*
 * Records one change to a user's bill: who updated it, the plans, the amount in cents, discount,
 * status and due date, with derived display values.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class BillHistory
    {
        public ObjectId ID_User { get; set; }

        public ObjectId UpdaterId { get; set; }

        public string UpdaterName { get; set; }

        public List<ObjectId> Plans { get; set; }

        public int Value { get; set; }

        public bool AllowInstallments { get; set; }

        public double Discount { get; set; }

        public string Description { get; set; }

        public int Status { get; set; }

        public int? StatusNfse { get; set; }

        public DateTime DueTime { get; set; }

        /// <summary>
        /// Unlike the device and invoice amounts, this keeps the pt-BR currency symbol; for
        /// example, 150000 shows as 1.500,00 with the R$ symbol.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted
        {
            get
            {
                return (Value / 100M).ToString(@"C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        /// <summary>
        /// The due time converted to the South America standard time zone; it is not stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDueTime
        {
            get
            {
                return this.DueTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }
    }
}
