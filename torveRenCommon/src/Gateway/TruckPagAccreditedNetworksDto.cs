/*
 * Maps the JSON returned by TruckPag.GetAccreditedNetworks: a "data" array of networks, each with
 * its own address list and phone list. That method deserializes with default Newtonsoft settings,
 * so a JSON null in the non-nullable Id or TipoAtividadeId makes deserialization throw, while
 * BandeiraId is nullable and accepts it.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace _torveRen.Common.Gateway
{
    public class TruckPagAccreditedNetworksDto
    {
        [JsonProperty("data")]
        public List<TruckPagAccreditedNetworksData> Data { get; set; }
    }
    public class TruckPagAccreditedNetworksData
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("nome_fantasia")]
        public string NomeFantasia { get; set; }

        [JsonProperty("razao_social")]
        public string RazaoSocial { get; set; }

        [JsonProperty("cnpj")]
        public string Cnpj { get; set; }

        [JsonProperty("tipo_atividade_id")]
        public int TipoAtividadeId { get; set; }

        [JsonProperty("tipo_atividade")]
        public string TipoAtividade { get; set; }

        [JsonProperty("bandeira_id")]
        public int? BandeiraId { get; set; }

        [JsonProperty("bandeira_descricao")]
        public string BandeiraDescricao { get; set; }

        /// <summary>
        /// Coordinates stay as the text received; parse them before any numeric use.
        /// </summary>
        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        /// <summary>
        /// A network may list several addresses; the list stays null if the key is absent.
        /// </summary>
        [JsonProperty("endereco")]
        public List<TruckPagAddressData> Endereco { get; set; }

        /// <summary>
        /// Phone numbers are plain strings, one per entry.
        /// </summary>
        [JsonProperty("telefone")]
        public List<string> Telefone { get; set; }
    }

    public class TruckPagAddressData
    {
        [JsonProperty("logradouro")]
        public string Logradouro { get; set; }

        [JsonProperty("numero")]
        public string Numero { get; set; }

        [JsonProperty("bairro")]
        public string Bairro { get; set; }

        [JsonProperty("complemento")]
        public string Complemento { get; set; }

        [JsonProperty("cep")]
        public string Cep { get; set; }

        [JsonProperty("cidade")]
        public string Cidade { get; set; }

        [JsonProperty("uf")]
        public string Uf { get; set; }
    }
}
