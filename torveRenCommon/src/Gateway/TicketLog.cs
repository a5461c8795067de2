/*
 * Queries a fuel-card transaction service. GetTransactions builds a search body for a time
 * interval, Request POSTs it with HTTP Basic credentials and returns the raw text, and that text
 * is deserialized into TicketLogData. Failures while sending or reading are caught in Request,
 * which clears and then fills Exception or WebException, and ExceptionResponse turns whichever is
 * set into a user-facing message. A caller therefore checks the result for null or reads
 * ExceptionResponse after each call, before the next call clears that state. The remaining classes
 * are the request and response JSON shapes.
 */
using System.Net;
using System.Text;
using System.Globalization;
using Newtonsoft.Json;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Gateway
{
    public class TicketLog
    {
        private const string url = "https://srv1.ticketlog.com.br";

        /// <summary>
        /// Placed into every search body as CodigoCliente.
        /// </summary>
        private readonly string clientCode;
        /// <summary>
        /// userName and password are combined into the Basic header by GetAuthCode.
        /// </summary>
        private readonly string userName;
        private readonly string password;

        /// <summary>
        /// Holds any failure of the last Request other than a WebException; cleared when Request
        /// starts.
        /// </summary>
        public Exception? Exception { get; set; }
        /// <summary>
        /// Cleared at the start of each request, like Exception.
        /// </summary>
        private WebException WebException { get; set; }

        /// <summary>
        /// Message for the last failure, or null when the last Request succeeded. HttpWebRequest
        /// raises a WebException with status ProtocolError for any HTTP error status the server
        /// returns, and this reports all of those as a credentials problem; other failures quote
        /// the exception text.
        /// </summary>
        public string ExceptionResponse
        {
            get
            {
                if (WebException == null && Exception == null)
                    return null;

                if (this.WebException?.Status == WebExceptionStatus.ProtocolError)
                    return "Usuário e Senha incorreta. Sua integração foi desabilitada.";

                // After a failed Request exactly one of the two is set, since each catch fills
                // only its own property.
                string message = this.WebException != null ? this.WebException.Message : this.Exception.Message;
                return $"Ocorreu um erro e sua integração foi desabilitada. '{message}'";
            }
        }

        public TicketLog(string clientCode, string userName, string password)
        {
            this.clientCode = clientCode;
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// Searches transactions whose date lies in interval and returns null when Request failed,
        /// because the empty string it then returns deserializes to null.
        /// </summary>
        public TicketLogData GetTransactions(Interval interval)
        {
            // CodigoTipoCartao, ConsiderarTransacao and Ordem are constant filters; only the
            // client code and the two dates vary between calls.
            var body = JsonConvert.SerializeObject(new TicketLogRequestData()
            {
                CodigoCliente = this.clientCode,
                CodigoTipoCartao = 4,
                DataTransacaoInicial = interval.Start.ToString("yyyy-MM-ddTHH:mm:ss"),
                DataTransacaoFinal = interval.End.ToString("yyyy-MM-ddTHH:mm:ss"),
                ConsiderarTransacao = "V",
                Ordem = "S",
            });

            var response = this.Request(TicketLog.url + "/ticketlog-servicos/ebs/transacoes/search", body);
            // Null JSON values are skipped, leaving property defaults, and date strings are read
            // as "yyyy-MM-dd HH:mm:ss" in the invariant culture.
            return JsonConvert.DeserializeObject<TicketLogData>(response, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture
            });
        }

        /// <summary>
        /// POSTs a JSON body with Basic auth and returns the response text, or an empty string on
        /// failure. Exception and WebException are cleared at the start.
        /// </summary>
        private string Request(string endpoint, string body)
        {
            // Reset first so ExceptionResponse describes only this call.
            this.Exception = null;
            this.WebException = null;
            // ContentLength must be the UTF-8 byte count, not the string length; a character such
            // as "ã" counts as two bytes.
            var bytes = Encoding.UTF8.GetBytes(body);

            // Creating the request and adding headers happen before the try, so errors there reach
            // the caller instead of being stored.
            var request = WebRequest.Create(endpoint) as HttpWebRequest;
            request.ContentLength = bytes.Length;
            request.ContentType = "application/json";
            request.Method = "POST";
            request.Headers.Add("Authorization", $"Basic {this.GetAuthCode()}");

            string responseString = string.Empty;
            try
            {
                // The body must be written and its stream closed before GetResponse is called.
                using (var requestBody = request.GetRequestStream())
                {
                    requestBody.Write(bytes, 0, bytes.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = new StreamReader(response.GetResponseStream()))
                {
                    responseString = stream.ReadToEnd();
                }
            }
            catch (WebException webEx)
            {
                // Caught before the general handler so ExceptionResponse can inspect its Status.
                this.WebException = webEx;
            }
            catch (Exception ex)
            {
                this.Exception = ex;
            }

            // Empty when either catch ran.
            return responseString;
        }

        /// <summary>
        /// Builds the Basic credential by Base64-encoding "user:pass" in ASCII; user "u" and
        /// password "p" give "u:p", sent as "Basic dTpw". Characters outside ASCII are encoded as
        /// "?".
        /// </summary>
        private string GetAuthCode()
        {
            return System.Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes($"{this.userName}:{this.password}"));
        }
    }

    /// <summary>
    /// Search body. The dates are pre-formatted strings, so their layout is set by GetTransactions
    /// and not by the serializer.
    /// </summary>
    public class TicketLogRequestData
    {
        [JsonProperty("codigoCliente")]
        public string CodigoCliente { get; set; }

        [JsonProperty("codigoTipoCartao")]
        public long? CodigoTipoCartao { get; set; }

        [JsonProperty("dataTransacaoInicial")]
        public string DataTransacaoInicial { get; set; }

        [JsonProperty("dataTransacaoFinal")]
        public string DataTransacaoFinal { get; set; }

        [JsonProperty("considerarTransacao")]
        public string ConsiderarTransacao { get; set; }

        [JsonProperty("ordem")]
        public string Ordem { get; set; }
    }

    /// <summary>
    /// Response root, made up of a header summarising the result and the list of transactions.
    /// </summary>
    public class TicketLogData
    {
        [JsonProperty("Cabecalho")]
        public TicketLogHeaderData Header { get; set; }

        [JsonProperty("Transacoes")]
        public List<TicketLogTransactionData> Transactions { get; set; }
    }

    /// <summary>
    /// Dates are nullable, so absent values stay null; QtdeRegistros stays 0 when missing.
    /// </summary>
    public class TicketLogHeaderData
    {
        [JsonProperty("DataPrimeira")]
        public DateTime? DataPrimeira { get; set; }

        [JsonProperty("DataUltima")]
        public DateTime? DataUltima { get; set; }

        [JsonProperty("DtInicioFiltro")]
        public DateTime? DtInicioFiltro { get; set; }

        [JsonProperty("DtFimFiltro")]
        public DateTime? DtFimFiltro { get; set; }

        [JsonProperty("QtdeRegistros")]
        public int QtdeRegistros { get; set; }
    }

    /// <summary>
    /// One transaction. Because null values are ignored, a missing DataTransacao stays at
    /// DateTime.MinValue and non-nullable numbers such as Hodometro and AnoVeiculo stay at 0.
    /// </summary>
    public class TicketLogTransactionData
    {
        [JsonProperty("Transacao")]
        public int Transacao { get; set; }

        [JsonProperty("DataTransacao")]
        public DateTime DataTransacao { get; set; }

        [JsonProperty("Hodometro")]
        public int Hodometro { get; set; }

        [JsonProperty("Valor")]
        public double Valor { get; set; }

        [JsonProperty("Litragem")]
        public double? Litragem { get; set; }

        [JsonProperty("CodCombustivel")]
        public int? CodCombustivel { get; set; }

        [JsonProperty("NomeCombustivel")]
        public string NomeCombustivel { get; set; }

        [JsonProperty("Servico")]
        public string Servico { get; set; }

        [JsonProperty("TipoAbastecimento")]
        public string TipoAbastecimento { get; set; }

        [JsonProperty("CodigoTanque")]
        public int? CodigoTanque { get; set; }

        [JsonProperty("NomeTanque")]
        public string? NomeTanque { get; set; }

        [JsonProperty("CodigoBomba")]
        public int? CodigoBomba { get; set; }

        [JsonProperty("NomeBomba")]
        public string NomeBomba { get; set; }

        [JsonProperty("RazaoSocialPosto")]
        public string RazaoSocialPosto { get; set; }

        [JsonProperty("NomeFantasiaPosto")]
        public string NomeFantasiaPosto { get; set; }

        [JsonProperty("CNPJPosto")]
        public string CNPJPosto { get; set; }

        [JsonProperty("CidadePosto")]
        public string CidadePosto { get; set; }

        [JsonProperty("UFPosto")]
        public string UFPosto { get; set; }

        [JsonProperty("CartaoMascarado")]
        public string CartaoMascarado { get; set; }

        [JsonProperty("Motorista")]
        public string Motorista { get; set; }

        [JsonProperty("MatriculaMotorista")]
        public string MatriculaMotorista { get; set; }

        [JsonProperty("CPFMotorista")]
        public string CPFMotorista { get; set; }

        [JsonProperty("Placa")]
        public string Placa { get; set; }

        [JsonProperty("ModeloVeiculo")]
        public string ModeloVeiculo { get; set; }

        [JsonProperty("AnoVeiculo")]
        public int AnoVeiculo { get; set; }

        [JsonProperty("MatriculaVeiculo")]
        public string MatriculaVeiculo { get; set; }

        [JsonProperty("MarcaVeiculo")]
        public string MarcaVeiculo { get; set; }

        [JsonProperty("CorVeiculo")]
        public string CorVeiculo { get; set; }

        [JsonProperty("TransacaoEstornada")]
        public string TransacaoEstornada { get; set; }

        [JsonProperty("CNPJCliente")]
        public string CNPJCliente { get; set; }
    }
}
