#region  using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using _torveRen.Common.Enumerator;
using Newtonsoft.Json;

#endregion

namespace _torveRen.Common.Gateway
{
    public class TruckPagBank
    {
        private const string url = "https://api.prd.truckpagbank.com.br/integrador/";
        private readonly string userName;
        private readonly string password;
        /// <summary>
        /// One HttpClient serves every request from this instance, so connections are reused.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient();
        private TruckPagAuthReturnData token;

        public TruckPagBank(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        public Exception Exception { get; set; }

        /// <summary>
        ///     Retorna a menssagem da exceção sobre a falha de autenticação da TruckPag Bank
        /// </summary>
        public string AuthenticationFailureResponse
        {
            get
            {
                var exceptionMessage = this.Exception?.Message ?? "";

                if(exceptionMessage.Contains($"{EnumPartnerAuthenticationException.INCORRET_PASSWORD.ToInt()}"))
                {
                    return "Senha incorreta para a integração TruckPagBank, sua integração foi desabilitada, favor alterar a senha e habilitar novamente a integração ou, se necessário, verificar com a TruckPag ou com a torveRen";
                }

                if(exceptionMessage.Contains($"{EnumPartnerAuthenticationException.USER_NOT_FOUND.ToInt()}"))
                {
                    return "Seu usuário não existe para a integração TruckPagBank, sua integração foi desabilitada, favor verificar com a TruckPag ou com a torveRen";
                }

                return "";
            }
        }

        public async Task AuthenticateAsync()
        {
            // The login sends Basic with the plain credentials and also the 2FA header built from
            // the MD5 hash.
            var response = await RequestAsync(url + "auth/login", true, false);
            // If the login fails RequestAsync returns null and the token is set to null,
            // and later calls then fail inside their try, leaving a NullReferenceException in
            // Exception.
            this.token = response == null ? null : JsonConvert.DeserializeObject<TruckPagAuthReturnData>(response);
        }

        /// <summary>
        ///     Retorna o BO de colaboradores do dia
        /// </summary>
        /// <returns></returns>
        public async Task<TruckPagBankCollaboratorsData> GetCollaboratorsAsync()
        {
            var models = await RequestAsync(url + "colaborador/listar");
            if(models == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<TruckPagBankCollaboratorsData>(models, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture
            });
        }

        public async Task<TruckPagBankTransactionsData> GetTransactionsAsync(string account, DateTime initialDate, DateTime finalDate)
        {
            // The statement period is sent in the body as dates in yyyy-MM-dd form; the time of
            // day is dropped.
            var requestBody = JsonConvert.SerializeObject(new { data_inicial = initialDate.ToString("yyyy-MM-dd"), data_final = finalDate.ToString("yyyy-MM-dd") });


            // This is a GET that carries a JSON body, which HttpClient sends; an intermediary that
            // drops bodies on GET would lose the date range.
            var models = await RequestAsync(url + $"extratos/conta/{account}", requestBody: requestBody, isGetTransactions: true);
            if(models == null)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<TruckPagBankTransactionsData>(models, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture
            });
        }

        /// <summary>
        ///     Faz a requisição
        /// </summary>
        /// <param name="endpoint">Endpoint da origem</param>
        /// <param name="isLogin">Determina se esse é o login</param>
        /// <returns>Retorna o models à requisição</returns>
        private async Task<string> RequestAsync(string endpoint, bool isLogin = false, bool isGetTransactions = false, string requestBody = "")
        {
            // Clearing Exception first keeps the error from an earlier call out of this result.
            Exception = null;
            try
            {
                var requestMessage = new HttpRequestMessage();

                if(isLogin)
                {
                    requestMessage.Method = HttpMethod.Post;
                    requestMessage.RequestUri = new Uri(endpoint);
                    requestMessage.Headers.Add("Authorization", $"Basic {GetAuthCodeBasic()}");
                    // The header is the Base64 of "user:" plus the uppercase MD5 hex, the same
                    // form TruckPag.GetAuthCode builds.
                    requestMessage.Headers.Add("X-Truckpag-2FA", GetAuthCode2FA() ?? "");
                }
                else
                {
                    requestMessage.Method = HttpMethod.Get;
                    requestMessage.RequestUri = new Uri(endpoint);

                    if(isGetTransactions)
                    {
                        requestMessage.Content = new StringContent(requestBody, Encoding.UTF8, "application/json");
                    }

                    requestMessage.Headers.Add("Authorization", $"Bearer {this.token.Token}");
                }

                var response = await httpClient.SendAsync(requestMessage);

                // A non-success status throws here, so HTTP errors are caught below as well.
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsStringAsync();
            }
            catch(Exception exception)
            {
                this.Exception = exception;
                // Unlike TruckPag, a failure returns null, not an empty string; the Get methods
                // then hand null back to the caller.
                return null;
            }
        }

        /// <summary>
        ///     Cripitografa o código para ser usado em login quando o token não estiver preenchido
        /// </summary>
        /// <returns>Código cripitografado</returns>
        private string GetAuthCodeBasic()
        {
            // With ASCII, non-ASCII characters in the user name or password become '?'.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes($"{this.userName}:{this.password}"));
        }

        /// <summary>
        ///     Cripitografa o código para ser usado como chave de autenticação
        /// </summary>
        /// <returns>Código cripitografado</returns>
        private string GetAuthCode2FA()
        {
            using(var algorithm = MD5.Create())
            {
                // Encode
                var stringBytes = Encoding.ASCII.GetBytes(this.password);
                var hashedBytes = algorithm.ComputeHash(stringBytes);

                // Convert the bytes to string and pad with 0's
                var sb = new StringBuilder();
                foreach(var b in hashedBytes)
                {
                    sb.Append(b.ToString("X2"));
                }

                return Convert.ToBase64String(Encoding.ASCII.GetBytes($"{this.userName}:{sb}"));
            }
        }

        /// <summary>
        /// Nested types: callers refer to them through TruckPagBank.
        /// </summary>
        public class TruckPagBankCollaboratorsData
        {
            [JsonProperty("data")]
            public List<TruckPagBankCollaboratorData> Data { get; set; }
        }

        public class TruckPagBankTransactionsData
        {
            [JsonProperty("data")]
            public List<TruckPagBankTransactionData> Data { get; set; }
        }

        /// <summary>
        /// These properties carry no JsonProperty, so the C# names must match the JSON keys as
        /// written.
        /// </summary>
        public class TruckPagBankCollaboratorData
        {
            /// <summary>
            ///     ID do colaborador
            /// </summary>
            public int usuario_id { get; set; }

            /// <summary>
            ///     Nome
            /// </summary>
            public string nome { get; set; }

            /// <summary>
            ///     Último acesso do sistema
            /// </summary>
            public DateTime? ultimo_acesso_em { get; set; }

            /// <summary>
            ///     Data de criação no sistema
            /// </summary>
            public DateTime created_at { get; set; }

            /// <summary>
            ///     Data de última edição
            /// </summary>
            public DateTime updated_at { get; set; }

            /// <summary>
            ///     Data de nascimento
            /// </summary>
            public DateTime data_nascimento { get; set; }

            /// <summary>
            ///     CPF
            /// </summary>
            public string cpf { get; set; }

            /// <summary>
            ///     ID de cliente
            /// </summary>
            public int cliente_id { get; set; }

            /// <summary>
            ///     ID do tipo de usuário
            /// </summary>
            public int usuario_tipo_id { get; set; }

            /// <summary>
            ///     Número da conta
            /// </summary>
            public string conta_numero { get; set; }

            /// <summary>
            ///     ID de centro custo
            /// </summary>
            public int centro_de_custo_id { get; set; }

            /// <summary>
            ///     Nome do centro de custo
            /// </summary>
            public string centro_de_custo_nome { get; set; }

            /// <summary>
            ///     Informa se o colaborador está bloqueado no sistema
            /// </summary>
            public bool is_bloqueado { get; set; }

            /// <summary>
            ///     Informa se o colaborador é permitido sacar
            /// </summary>
            public bool? is_permitido_saque { get; set; }
        }

        /// <summary>
        /// Money fields are decimal here, while the other gateways use double.
        /// </summary>
        public class TruckPagBankTransactionData
        {
            /// <summary>
            ///     Ordem da transação
            /// </summary>
            public int ordem { get; set; }

            /// <summary>
            ///     Data da timestamp da transação
            /// </summary>
            public DateTime data { get; set; }

            /// <summary>
            ///     Data para baixa de valores
            /// </summary>
            public DateTime? data_de_cobranca { get; set; }

            /// <summary>
            ///     Data completa e formatada de acordo com seu fuso horário
            /// </summary>
            public DateTime data_completa { get; set; }

            /// <summary>
            ///     Informa qual foi o tipo da transação
            /// </summary>
            public bool is_credito { get; set; }

            /// <summary>
            ///     Tipo da transação abreviada
            /// </summary>
            public string descricao_abreviada { get; set; }

            /// <summary>
            ///     Status ID da transação
            /// </summary>
            public int status_id { get; set; }

            /// <summary>
            ///     Descrição do status da transação
            /// </summary>
            public string status_descricao { get; set; }

            /// <summary>
            ///     IOF da transação
            /// </summary>
            public decimal iof_valor { get; set; }

            /// <summary>
            ///     Valor do TAC da transação
            /// </summary>
            public decimal valor_tac { get; set; }

            /// <summary>
            ///     Valor da transação
            /// </summary>
            public decimal transacao_valor { get; set; }

            /// <summary>
            ///     Saldo parcial da transação
            /// </summary>
            public decimal saldo_parcial_valor { get; set; }

            /// <summary>
            ///     Código de referência da transação
            /// </summary>
            public string codigo_referencia_dock { get; set; }

            /// <summary>
            ///     Comprovantes de pagamento
            /// </summary>
            public List<object> comprovantes { get; set; }

            /// <summary>
            ///     ID da despesa vinculada a transação
            /// </summary>
            public int despesa_id { get; set; }

            /// <summary>
            ///     Descrição da despesa vinculada a transação
            /// </summary>
            public string despesa_descricao { get; set; }

            /// <summary>
            ///     Comentario deixado na transação
            /// </summary>
            public string comentario { get; set; }
        }
    }
}
