/*
 * Pairs an account-level record and a billet for JSON binding; KobanaDto's own properties have no
 * JsonProperty, so Newtonsoft binds them by property name.
 */
using System;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class KobanaDto
    {
        public KobanaBilletAccount kobanaBilletAccount { get; set; }
        public KobanaBillet kobanaBillet { get; set; }
    }

    public class KobanaBilletAccount
    {
        [JsonProperty("id")]
        public Int32 Id { get; set; }
        [JsonProperty("our_code")]
        public String OurCode { get; set; }
        [JsonProperty("occurrence")]
        public String Occurrence { get; set; }
        /// <summary>
        /// If a key is missing, these integers stay at 0.
        /// </summary>
        [JsonProperty("remittance_id")]
        public Int32 RemittanceId { get; set; }
        [JsonProperty("bank_billet_id")]
        public Int32 BankBilletId { get; set; }
        [JsonProperty("bank_billet_account_id")]
        public Int32 BankBilletAccountId { get; set; }
        /// <summary>
        /// A non-nullable DateTime: a JSON null here makes Newtonsoft throw, and a missing key
        /// leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("processed_at")]
        public DateTime ProcessedAt { get; set; }
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("occurrence_detail")]
        public String OccurrenceDetail { get; set; }
    }
}
