/*
 * Client for a remote web service whose lists fill the Safras, Perimetros, Imovel, PontoCentral,
 * PontoSede, ProdutorImovel and ProdutorGrupo properties. Login posts form credentials and keeps
 * the returned auth_token. Each Buscar method then sends user_key and auth_token as request
 * headers on a GET and stores the deserialized list in its property. Login must therefore finish
 * before any Buscar call, and each request opens its own HttpClient.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace _torveRen.Common.Gateway
{
    public class IntegradaWs
    {
        #region Private Vars

        private const string linkLogin = "https://ws.farmcoop.example/WS3SAT/ws/usuario/login";
        private const string linkSafras = "https://ws.farmcoop.example/WS3SAT/ws/safra/buscar";
        private const string linkPerimetros = " https://ws.farmcoop.example/WS3SAT/ws/perimetro_imovel/buscar";
        private const string linkImovel = "https://ws.farmcoop.example/WS3SAT/ws/imovel/buscar";
        private const string linkPontoCentral = "https://ws.farmcoop.example/WS3SAT/ws/ponto_central/buscar";
        private const string linkPontoSede = "https://ws.farmcoop.example/WS3SAT/ws/ponto_sede/buscar";
        private const string linkProdutorImovel = "https://ws.farmcoop.example/WS3SAT/ws/produtor_imovel/buscar";
        private const string linkProdutorGrupo = "https://ws.farmcoop.example/WS3SAT/ws/produtor_grupo/buscar";

        #endregion Private Vars

        #region Propriedades

        /// <summary>
        /// Fixed account name, sent as the login form field in Login and as the user_key header on
        /// every GET.
        /// </summary>
        public string User => "wsclient";
        public string? Token { get; set; }
        public List<IntegradaSafra>? Safras { get; set; }
        public List<IntegradaPerimetro>? Perimetros { get; set; }
        public List<IntegradaImovel>? Imovel { get; set; }
        public List<IntegradaPontoCentral>? PontoCentral { get; set; }
        public List<IntegradaPontoSede>? PontoSede { get; set; }
        public List<IntegradaProdutorImovel>? ProdutorImovel { get; set; }
        public List<IntegradaProdutorGrupo>? ProdutorGrupo { get; set; }

        #endregion Propriedades

        #region Métodos

        /// <summary>
        /// Sends login and senha as form fields; the auth_token in the JSON reply becomes Token for
        /// the later GET calls.
        /// </summary>
        public async Task Login()
        {
            var values = new Dictionary<string, string>
            {
                { "login", User },
                { "senha", "<PASSWORD>" }
            };
            var result = await Post<IntegradaToken>(linkLogin, values);
            // No status code is checked, so a rejected login whose JSON reply lacks auth_token
            // leaves Token null rather than throwing.
            Token = result.auth_token;
        }

        public async Task BuscarSafras()
        {
            var values = new Dictionary<string, string>
            {
                { "user_key", User },
                { "auth_token", Token! }
            };
            // Like every Buscar method, this replaces the whole property with the new list and
            // keeps no earlier results.
            Safras = await Get<List<IntegradaSafra>>(linkSafras, values);
        }

        /// <summary>
        /// The safra value is appended as an extra path segment, so safra "abc" requests the
        /// perimeter address followed by "/abc".
        /// </summary>
        public async Task BuscarPerimetros(string safra)
        {
            var values = new Dictionary<string, string>
            {
                { "user_key", User },
                { "auth_token", Token! }
            };
            Perimetros = await Get<List<IntegradaPerimetro>>($"{linkPerimetros}/{safra}", values);
        }

        public async Task BuscarImovel()
        {
            var values = new Dictionary<string, string>
            {
                { "user_key", User },
                { "auth_token", Token! }
            };
            Imovel = await Get<List<IntegradaImovel>>(linkImovel, values);
        }

        public async Task BuscarPontoCentral()
        {
            var values = new Dictionary<string, string>
            {
                { "user_key", User },
                { "auth_token", Token! }
            };
            PontoCentral = await Get<List<IntegradaPontoCentral>>(linkPontoCentral, values);
        }

        public async Task BuscarPontoSede()
        {
            var values = new Dictionary<string, string>
            {
                { "user_key", User },
                { "auth_token", Token! }
            };
            PontoSede = await Get<List<IntegradaPontoSede>>(linkPontoSede, values);
        }

        public async Task BuscarProdutorImovel()
        {
            var values = new Dictionary<string, string>
            {
                { "user_key", User },
                { "auth_token", Token! }
            };
            ProdutorImovel = await Get<List<IntegradaProdutorImovel>>(linkProdutorImovel, values);
        }

        public async Task BuscarProdutorGrupo()
        {
            var values = new Dictionary<string, string>
            {
                { "user_key", User },
                { "auth_token", Token! }
            };
            ProdutorGrupo = await Get<List<IntegradaProdutorGrupo>>(linkProdutorGrupo, values);
        }

        /// <summary>
        /// Nulls the token and the listed result properties, so a new session must start with Login
        /// before any Buscar call.
        /// </summary>
        public void Clear()
        {
            ProdutorGrupo = null;
            ProdutorImovel = null;
            PontoCentral = null;
            Imovel = null;
            Token = null;
        }

        #endregion Métodos

        #region Requests

        /// <summary>
        /// Form-encodes values as the POST body and deserializes the reply without checking the
        /// status code. The null-forgiving operator hides a null result, such as one from an empty
        /// body.
        /// </summary>
        async Task<T> Post<T>(string url, Dictionary<string, string> values)
        {
            string responseString;
            using (var client = new HttpClient())
            {
                var content = new FormUrlEncodedContent(values);

                var response = await client.PostAsync(url, content);

                responseString = await response.Content.ReadAsStringAsync();
            }
            return JsonConvert.DeserializeObject<T>(responseString)!;
        }

        /// <summary>
        /// Sends each entry of values as a default request header, not as a query parameter, then
        /// deserializes the body as T.
        /// </summary>
        async Task<T> Get<T>(string url, Dictionary<string, string> values)
        {
            string? tempResult = string.Empty;
            using (var client = new HttpClient())
            {
                try
                {
                    foreach (var head in values)
                    {
                        // Headers are added to this call's own HttpClient, so they never carry
                        // over to another request.
                        client.DefaultRequestHeaders.Add(head.Key, head.Value);
                    }

                    var response = await client.GetAsync(new System.Uri(url));
                    tempResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(tempResult)!;
                }
                catch (System.Exception ex)
                {

                    // Failures, including JSON parse errors, are rethrown with the original
                    // message and an inner exception holding the raw response text and stack
                    // trace, so an unparsable body can be inspected.
                    throw new System.Exception(ex.Message, new System.Exception($"RESULT: '{tempResult}' and '{ex.StackTrace}'"));
                } 
            }
        }

        #endregion Requests
    }

    /// <summary>
    /// Reply of the login call; only auth_token is read from it.
    /// </summary>
    public class IntegradaToken
    {
        [JsonProperty("auth_token")]
        public string? auth_token { get; set; }
    }

    /// <summary>
    /// One property record. Its Matricula has the same name root and type as the MatriculaImovel
    /// fields of the point and producer records.
    /// </summary>
    public class IntegradaImovel
    {
        [JsonProperty("matricula")]
        public long Matricula { get; set; }
        [JsonProperty("nome")]
        public string Nome { get; set; }
        [JsonProperty("cidade")]
        public string Cidade { get; set; }
        [JsonProperty("estado")]
        public string Estado { get; set; }
    }

    /// <summary>
    /// Central point of a property with coordinates and total area, keyed by MatriculaImovel.
    /// </summary>
    public class IntegradaPontoCentral
    {
        [JsonProperty("matriculaImovel")]
        public long MatriculaImovel { get; set; }
        [JsonProperty("nomeTalhao")]
        public string? NomeTalhao { get; set; }
        [JsonProperty("areaTotalImovel")]
        public double AreaTotalImovel { get; set; }
        [JsonProperty("latitude")]
        public double Latitude { get; set; }
        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Headquarters coordinates of a property, keyed by MatriculaImovel.
    /// </summary>
    public class IntegradaPontoSede
    {
        [JsonProperty("matriculaImovel")]
        public long MatriculaImovel { get; set; }
        [JsonProperty("latitude")]
        public double Latitude { get; set; }
        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Pairs a MatriculaImovel with a CodigoProdutor.
    /// </summary>
    public class IntegradaProdutorImovel
    {
        [JsonProperty("matriculaImovel")]
        public long MatriculaImovel { get; set; }
        [JsonProperty("codigoProdutor")]
        public long CodigoProdutor { get; set; }
    }
}
