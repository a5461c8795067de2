/*
 * Maps a JSON batch object to a class: its id, creation and update times, name, and the ids of the
 * bank billets it groups, keyed by Newtonsoft.Json property names.
 */
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain
{
    public class KobanaBatches
    {
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("created_at")]
        public System.DateTime created_at { get; set; }

        [JsonProperty("updated_at")]
        public System.DateTime updated_at { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("bank_billet_ids")]
        public int[] bank_billet_ids { get; set; }
    }
}
