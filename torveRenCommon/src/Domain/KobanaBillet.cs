/*
 * Carries a bank billet to and from JSON through Newtonsoft.Json. It holds the amount, the due
 * date, the customer's identity and address, and the interest, fine and discount settings as
 * numeric codes.
 */
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class KobanaBillet
    {
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("url")]
        public string url { get; set; }

        [JsonProperty("interest_type")]
        public int interest_type { get; set; }

        [JsonProperty("interest_days_type")]
        public int interest_days_type { get; set; }

        [JsonProperty("fine_type")]
        public int fine_type { get; set; }

        [JsonProperty("discount_type")]
        public int discount_type { get; set; }

        [JsonProperty("prevent_pix")]
        public bool prevent_pix { get; set; }

        [JsonProperty("bank_billet_account_id")]
        public int bank_billet_account_id { get; set; }

        /// <summary>
        /// Nullable, so a missing or null layout id reads back as null rather than 0.
        /// </summary>
        [JsonProperty("bank_billet_layout_id")]
        public int? bank_billet_layout_id { get; set; }

        [JsonProperty("amount")]
        public float amount { get; set; }

        [JsonProperty("expire_at")]
        public DateTime expire_at { get; set; }

        [JsonProperty("customer_person_name")]
        public string customer_person_name { get; set; }

        [JsonProperty("customer_cnpj_cpf")]
        public string customer_cnpj_cpf { get; set; }

        [JsonProperty("customer_state")]
        public string customer_state { get; set; }

        [JsonProperty("customer_city_name")]
        public string customer_city_name { get; set; }

        [JsonProperty("customer_zipcode")]
        public string customer_zipcode { get; set; }

        [JsonProperty("customer_address")]
        public string customer_address { get; set; }

        [JsonProperty("customer_neighborhood")]
        public string customer_neighborhood { get; set; }

        /// <summary>
        /// The last five properties get defaults at construction, so a billet built in code sends
        /// these values unless they are set. When Newtonsoft.Json reads a billet, any of them
        /// present in the JSON replace the defaults.
        /// </summary>
        [JsonProperty("instructions_mode")]
        public int instructions_mode { get; set; } = 1;

        [JsonProperty("charge_type")]
        public int charge_type { get; set; } = 1;

        [JsonProperty("dispatch_type")]
        public int dispatch_type { get; set; } = 1;

        /// <summary>
        /// document_type and acceptance are strings, unlike the other codes, so they serialize as
        /// JSON strings and not as numbers.
        /// </summary>
        [JsonProperty("document_type")]
        public string document_type { get; set; } = "2";

        [JsonProperty("acceptance")]
        public string acceptance { get; set; } = "N";
    }
}
