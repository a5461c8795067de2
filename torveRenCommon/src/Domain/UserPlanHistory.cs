/*
 * A snapshot of a plan's device, user, contract, start, last check, monthly value and validity,
 * kept in UserPlan.History. UpdaterId and the UTC UpdateTime record who made the change and when.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Globalization;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class UserPlanHistory
    {
        [BsonIgnoreIfNull]
        public string DeviceId { get; set; }
        [BsonIgnoreIfNull]
        public string UserId { get; set; }
        [BsonIgnoreIfNull]
        public UserPlanContract Contract { get; set; }
        [BsonIgnoreIfNull]
        public DateTime StartedIn { get; set; }
        [BsonIgnoreIfNull]
        public DateTime LastCheck { get; set; }
        [Description("Value Monthly")]
        public int Value { get; set; }
        [BsonIgnoreIfNull]
        public int? Validity { get; set; }
        /// <summary>
        /// Value is in cents, like UserPlan.Value. It is divided by 100 and formatted as pt-BR
        /// currency, so 2500 becomes "R$ 25,00".
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted => ((decimal)this.Value / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonIgnoreIfNull]
        public string UpdaterId { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? UpdateTime { get; set; }
    }
}
