/*
 * Looks up a vehicle by licence plate through a REST plate service using RestSharp. Get and Raw
 * both return null for text that fails Utilities.Validate.IsMercosulPlate. Otherwise they strip
 * the plate to letters and digits, upper-case it and send a GET with the API key in the query
 * string. Get turns the JSON envelope into a FipeApiVeiculo that is not null once the plate passes
 * validation, and copies the HTTP status and envelope message onto it. Raw returns the body text
 * unparsed.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace _torveRen.Common.Gateway
{
    public static class FipeApi
    {
        private const string url = "https://placas.fipeapi.com.br";
        private static readonly string tokenApi = "YOUR_FIPE_API_KEY";

        public static FipeApiVeiculo Get(string placa)
        {
            if (!Utilities.Validate.IsMercosulPlate(placa))
            {
                return null;
            }

            RestResponse response = Request("/placas/" + Text.Text.OnlyNumbersAnLetters(placa, "").ToUpper());
            FipeApiRoot body;
            try
            {
                // A body that deserializes to null falls back to an empty root, and malformed JSON
                // is caught below, so the caller must check StatusCode and the fields to tell
                // success from failure.
                body = JsonConvert.DeserializeObject<FipeApiRoot>(response.Content ?? string.Empty) ?? new FipeApiRoot();
            }
            catch (JsonException)
            {
                body = new FipeApiRoot();
            }
            // Filling each missing level lets a failed or not-found lookup still carry StatusCode
            // and Message to the caller.
            body.Data ??= new FipeApiData();
            body.Data.Veiculo ??= new FipeApiVeiculo();
            body.Data.Veiculo.StatusCode = response.StatusCode;
            // The message sits on the envelope, outside veiculo, so it is copied down here.
            body.Data.Veiculo.Message = body.Message;

            return body.Data.Veiculo;
        }

        public static string Raw(string placa)
        {
            if (!Utilities.Validate.IsMercosulPlate(placa))
            {
                return null;
            }

            RestResponse response = Request("/placas/" + Text.Text.OnlyNumbersAnLetters(placa, "").ToUpper());
            return response.Content;
        }

        private static RestResponse Request(string endpoint)
        {
            var client = new RestClient(url);
            // endpoint already starts with '/', so the request path looks like
            // /placas/ABC1D23?key=… against the base url.
            var request = new RestRequest(endpoint + "?key=" + tokenApi, Method.Get)
            {
                Method = Method.Get,
                RequestFormat = DataFormat.Json,
            };

            return client.Execute(request);
        }
    }

    public class FipeApiRoot
    #region "FIPE JSON
    // {
    //   "data": {
    //     "veiculo": {
    //       "ano": "2000/2001",
    //       "cor": "Prata",
    //       "chassi": "9BWDA05X0WT021850",
    //       "municipio": "SÃO PAULO",
    //       "uf": "SP",
    //       "combustivel": "Álcool/Gasolina",
    //       "marca_modelo": "VW/LOGUS 1.8",
    //       "quantidade_de_eixos": "S/INF",
    //       "tipo_de_veiculo": "J - AUTOMOVEL - PASSEIO"
    //     }
    //   },
    //   "status": 200,
    //   "message": "Placa encontrada com sucesso "
    // }
    #endregion
    {
        [JsonProperty("data")]
        public FipeApiData Data { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class FipeApiData
    {
        [JsonProperty("veiculo")]
        public FipeApiVeiculo Veiculo { get; set; }
    }


    /// <summary>Objeto válido da Fipe APi Placas</summary>
    public class FipeApiVeiculo
    {
        [JsonIgnore]
        public HttpStatusCode StatusCode { get; set; }

        [JsonIgnore]
        public string Message { get; set; }

        [JsonProperty("cor")]
        public string Cor { get; set; }

        [JsonProperty("chassi")]
        public string Chassi { get; set; }

        [JsonProperty("municipio")]
        public string Municipio { get; set; }

        [JsonProperty("uf")]
        public string Uf { get; set; }

        [JsonProperty("combustivel")]
        public string Combustivel { get; set; }

        [JsonIgnore]
        public EnumFuelType FuelType
        {
            get
            {
                // The list is rebuilt on every read, and its order matters because the first key
                // found in the lower-cased text wins. For example, "ETANOL/GASOLINA" matches
                // etanol and yields FLEX before gasolina is tested. Empty or unmatched text yields
                // GASOLINA.
                List<KeyValueData<string, EnumFuelType>> list = [
                    new() { Key = "etanol", Value = EnumFuelType.FLEX },
                    new() { Key = "bateria", Value = EnumFuelType.BATTERY},
                    new() { Key = "híbrido", Value = EnumFuelType.HIBRID },
                    new() { Key = "alcool", Value = EnumFuelType.FLEX },
                    new() { Key = "gasolina", Value = EnumFuelType.GASOLINA },
                    new() { Key = "flex", Value = EnumFuelType.FLEX },
                    new() { Key = "diesel", Value = EnumFuelType.DIESEL },
                    new() { Key = "gnv", Value = EnumFuelType.GNV }
                ];

                if (!string.IsNullOrEmpty(Combustivel))
                {
                    var inner = list.FirstOrDefault(x => Combustivel.ToLower().Contains(x.Key));
                    if (inner != null) return inner.Value;
                }

                return EnumFuelType.GASOLINA;
            }
        }

        [JsonProperty("marca_modelo")]
        public string Marca
        {
            get
            {
                // Takes the text before the first '/', so "VW/LOGUS 1.8" gives "VW" passed through
                // Captalize. The setter stores the full value, which also backs Modelo.
                return marcaModelo?.Split('/')[0].Trim().Captalize();
            }
            set
            {
                marcaModelo = value;
            }
        }

        [JsonIgnore]
        public string Modelo
        {
            get
            {
                var splits = marcaModelo?.Split('/');
                if (splits == null || splits.Length == 0)
                    return marcaModelo;

                // Takes the last '/' segment, so "VW/LOGUS 1.8" yields "LOGUS 1.8" passed through
                // Captalize.
                return splits[splits.Length - 1].Trim().Captalize();
            }
        }

        [JsonProperty("quantidade_de_eixos")]
        public string Eixos { get; set; }

        [JsonProperty("tipo_de_veiculo")]
        public string TipoVeiculo { get; set; }

        #region "Cached Values"
        private string marcaModelo;
        private string ano;

        [JsonProperty("ano")]
        public string Ano
        {
            get
            {
                // Returns the part after the first '/', so "first/second" reads as "second", while
                // the setter keeps the full text.
                return ano?.Split('/')[1].Trim();
            }
            set
            {
                ano = value;
            }
        }
        #endregion

    }
}
