#region  using directives

using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Authenticators.OAuth2;
using _torveRen.Common.Enumerator;
using Newtonsoft.Json;

#endregion

namespace _torveRen.Common.Gateway
{
    public class TruckPag
    {
        private const string url = "https://api.truckpag.com.br/";
        private TruckPagAuthReturnData token;
        private readonly string userName;
        private readonly string password;

        /// <summary>
        ///     Api token disponibilizado pela TruckPag
        /// </summary>
        private readonly string prdToken = "<TRUCKPAG_API_TOKEN>";

        /// <summary>
        ///     Base url para o endpoint de produção da TruckPag
        /// </summary>
        private const string prdApiUrl = "https://api.prd.truckpag.com.br/";

        /// <summary>
        ///     ID da camada de Redes Accreditadas do Google Maps, disponibilizado no portal da TruckPag
        /// </summary>
        public static string GoogleMapsLayerId { get { return "<GOOGLE_MAPS_LAYER_ID>"; } }

        public TruckPag(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        public Exception Exception { get; set; }

        /// <summary>
        ///     Retorna a menssagem da exceção sobre a falha de autenticação da TruckPag
        /// </summary>
        public string AuthenticationFailureResponse
        {
            get
            {
                var exceptionMessage = this.Exception?.Message ?? "";

                if(exceptionMessage.Contains($"{EnumPartnerAuthenticationException.INCORRET_PASSWORD.ToInt()}"))
                {
                    return "Senha incorreta para a integração TruckPag, sua integração foi desabilitada, favor alterar a senha e habilitar novamente a integração ou, se necessário, verificar com a TruckPag ou com a torveRen";
                }

                if(exceptionMessage.Contains($"{EnumPartnerAuthenticationException.USER_NOT_FOUND.ToInt()}"))
                {
                    return "Seu usuário não existe para a integração TruckPag, sua integração foi desabilitada, favor verificar com a TruckPag ou com a torveRen";
                }

                return "";
            }
        }

        /// <summary>
        ///     Autentica o usuário na API
        /// </summary>
        public void Authenticate()
        {
            // The login must run before any other call, because the other requests send the token
            // it stores as a Bearer header; a failed login leaves an empty reply, so the token
            // becomes null.
            var response = this.Request($"{url}auth", true);
            this.token = JsonConvert.DeserializeObject<TruckPagAuthReturnData>(response);
        }

        /// <summary>
        ///     Retorna o BO de transações do dia
        /// </summary>
        /// <param name="startIn">Data que será buscada as transações</param>
        /// <param name="doIncludeAll">Traz apenas as transações não estornadas se false</param>
        /// <returns></returns>
        public TruckPagData GetTransactions(DateTime startIn, bool doIncludeAll = true)
        {
            // The date goes as yyyyMMdd; when doIncludeAll is false the query ends with a bare
            // "&", and the flag todas=S is left off.
            var models = this.Request($"{url}Transacoes/TORVEREN?dtini={startIn:yyyyMMdd}&{(doIncludeAll ? "todas=S" : string.Empty)}", false);
            // Null JSON values leave the defaults in place, and dates are read as yyyy-MM-dd
            // HH:mm:ss in the invariant culture, whatever the server's culture.
            return JsonConvert.DeserializeObject<TruckPagData>(models, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture
            });
        }

        /// <summary>
        ///     Retorna a lista de postos da TruckPag que usam a camada no Google Maps
        /// </summary>
        /// <returns>Lista de postos com seus respectivos endereços</returns>
        public TruckPagAccreditedNetworksDto GetAccreditedNetworks()
        {
            // This call uses the fixed production token and host, not the user's login, so it
            // works without Authenticate.
            var options = new RestClientOptions(prdApiUrl + "api/integracao-parceiros/lista-rede-credenciada")
            {
                Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(prdToken)
            };

            var client = new RestClient(options);

            var request = new RestRequest
            {
                Method = Method.Get,
                RequestFormat = DataFormat.Json
            };

            // A failed request leaves Content empty or null and Exception is not set here, so
            // callers get no error message from this method.
            var models = client.Execute(request).Content ?? string.Empty;
            return JsonConvert.DeserializeObject<TruckPagAccreditedNetworksDto>(models);
        }

        /// <summary>
        ///     Faz a requisição
        /// </summary>
        /// <param name="endpoint">Endpoint da origem</param>
        /// <param name="isLogin">Determina se esse é o login</param>
        /// <returns>Retorna o models à requisição</returns>
        private string Request(string endpoint, bool isLogin)
        {
            // Clearing Exception first means AuthenticationFailureResponse only reflects the most
            // recent request.
            Exception = null;

            var request = (HttpWebRequest)WebRequest.Create(endpoint);

            request.ContentType = "application/json";
            if(isLogin)
            {
                request.Method = "POST";
                request.Headers.Add("Authorization", $"Basic {GetAuthCode()}");
            }
            else
            {
                request.Method = "GET";
                // This throws a NullReferenceException, outside the try, if Authenticate has not
                // stored a token.
                request.Headers.Add("Authorization", $"Bearer {token.Token}");
            }

            var responseString = string.Empty;

            try
            {

                using(var response = (HttpWebResponse)request.GetResponse())
                {
                    using(var stream = new StreamReader(response.GetResponseStream()))
                    {
                        responseString = stream.ReadToEnd();
                    }
                }
            }
            catch(Exception exception)
            {
                this.Exception = exception;
            }

            return responseString;
        }

        /// <summary>
        ///     Cripitografa o código para ser usado como chave de autenticação
        /// </summary>
        /// <returns>Código cripitografado</returns>
        private string GetAuthCode()
        {
            // The Basic credential is "user:" followed by the MD5 of the password as 32 uppercase
            // hex digits, all Base64 encoded; "X2" keeps the leading zeros, so byte 0x0A gives
            // "0A".
            using(var algorithm = MD5.Create())
            {
                // Encode
                var stringBytes = Encoding.ASCII.GetBytes(password);
                var hashedBytes = algorithm.ComputeHash(stringBytes);

                // Convert the bytes to string and pad with 0's
                var sb = new StringBuilder();
                foreach(var b in hashedBytes)
                {
                    sb.Append(b.ToString("X2"));
                }

                return Convert.ToBase64String(Encoding.ASCII.GetBytes($"{userName}:{sb}"));
            }
        }
    }
}
