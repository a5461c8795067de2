/*
 * Client for a fleet service with two kinds of call. Authenticate POSTs the user's credentials and
 * keeps the returned bearer token, GetDevice looks up a vehicle set by plate sending that token,
 * and GetExpenses reads expense records for a date range without it. Every call goes through
 * Request, which clears Exception, performs a synchronous HTTP request and returns the body text,
 * or an empty string when the response fails. The token is the only state carried between calls,
 * so Authenticate has to run before GetDevice for the header to be sent.
 * AuthenticationFailureResponse reads Exception after a call to explain a failed login.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System.Globalization;
using System.Net;
using System.Text;

namespace _torveRen.Common.Gateway
{
    public class Transvale
    {
        /// <summary>
        /// url and urlCheckList are two base paths on the same host; only GetExpenses uses the
        /// second.
        /// </summary>
        private const string url = "https://coc.transvale.com.br/api/";
        private const string urlCheckList = "https://coc.transvale.com.br/coc/checklist/";
        /// <summary>
        /// Set only by Authenticate and read by Request; it is null until then, so earlier requests
        /// carry no Authorization header.
        /// </summary>
        private TransvaleAuthReturnData token;

        private readonly string userName;
        private readonly string password;

        /// <summary>
        /// Failure of the last Request; reset at the start of every request.
        /// </summary>
        public Exception? Exception { get; set; }

        /// <summary>
        /// Maps the last failure to a login message by checking whether Exception's text contains
        /// the numeric value of an EnumPartnerAuthenticationException member, written as a string.
        /// Returns "" and never null when there is no failure or no member matches.
        /// </summary>
        public string AuthenticationFailureResponse
        {
            get
            {
                var exceptionMessage = this.Exception?.Message ?? "";

                if (exceptionMessage.Contains(EnumPartnerAuthenticationException.INCORRET_PASSWORD.ToInt().ToString()))
                    return "Senha incorreta para a integração Transvale! Favor verificar dados de acesso.";

                if (exceptionMessage.Contains(EnumPartnerAuthenticationException.USER_NOT_FOUND.ToInt().ToString()))
                    return "Seu usuário não foi encontrado! Favor verifique os dados de acesso e tente novamente.";

                return "";
            }
        }

        /// <summary>
        /// Leaves userName and password null; Request then sends them as empty strings when logging
        /// in.
        /// </summary>
        public Transvale() { }

        public Transvale(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// Replaces token with the deserialized auth response. A failed login returns an empty
        /// string that deserializes to null, so the token is cleared and later requests go out
        /// without a header.
        /// </summary>
        public void Authenticate()
        {
            var jsonResponse = this.Request($"{Transvale.url}auth", true);
            this.token = Newtonsoft.Json.JsonConvert.DeserializeObject<TransvaleAuthReturnData>(jsonResponse);
        }

        /// <summary>
        /// Returns null when Request fails. TransvaleData also maps code, cause and message keys,
        /// so an error body deserializes into the same type.
        /// </summary>
        public TransvaleData GetDevice(string plate)
        {
            var response = this.Request($"{Transvale.url}TruckSet?plate={plate}", false);
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject<TransvaleData>(response, new Newtonsoft.Json.JsonSerializerSettings()
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture
            });
            return data;
        }

        public TranvaleExpenseRoot GetExpenses(DateTime start, DateTime end)
        {
            // Dates are sent as day/month/year, and the other filter parameters are sent empty.
            var query = $"{Transvale.urlCheckList}FindExpenseFleet?startDate={start.ToString("dd/MM/yyyy")}&endDate={end.ToString("dd/MM/yyyy")}&cd_clifor=&nr_placa=&tp_veiculo=&cd_despesa=&cd_empresa=&cd_centrocusto=";
            // includeAuth is false, so this endpoint is called without the bearer token even after
            // Authenticate.
            var response = this.Request(query, false, false);
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject<TranvaleExpenseRoot>(response, new Newtonsoft.Json.JsonSerializerSettings()
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture
            });
            return data;
        }

        /// <summary>
        /// isLogin selects a POST carrying a grant_type=password form with escaped credentials;
        /// otherwise a GET with no body is sent. includeAuth adds the bearer token when one is
        /// held. HTTP error statuses and transport failures are stored in Exception and produce "".
        /// </summary>
        private string Request(string endpoint, bool isLogin, bool includeAuth = true)
        {
            this.Exception = null;
            var request = WebRequest.Create(endpoint) as HttpWebRequest;
            request.ContentType = "application/json";
            if (isLogin)
            {
                request.Method = "POST";
                // EscapeDataString percent-encodes reserved characters, so a password "a&b" is
                // sent as "a%26b" and cannot split the form.
                var postData = $"grant_type=password&username={Uri.EscapeDataString(this.userName ?? "")}&password={Uri.EscapeDataString(this.password ?? "")}";
                var bytes = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = bytes.Length;
                // The body is written outside the try, so a failure while opening or writing the
                // request stream propagates to the caller of Authenticate instead of being stored.
                using (var body = request.GetRequestStream())
                {
                    body.Write(bytes, 0, bytes.Length);
                }

            }
            else
            {
                request.Method = "GET";
            }

            if (includeAuth && this.token != null)
            {
                request.Headers.Add("Authorization", $"Bearer {this.token.Token}");
            }

            string responseString = string.Empty;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = new StreamReader(response.GetResponseStream()))
                {
                    responseString = stream.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here, including the WebException raised for a non-success
                // status.
                this.Exception = ex;
            }

            return responseString;
        }
    }

    /// <summary>
    /// Login response. ExpiresTime treats Expires as a Unix timestamp through DateTimeUtil and
    /// converts it with ToLocal for E_SOUTH_AMERICA_STANDARD_TIME; it is computed on each read and
    /// is not serialized.
    /// </summary>
    public class TransvaleAuthReturnData
    {
        [Newtonsoft.Json.JsonProperty("access_token")]
        public string Token { get; set; }

        [Newtonsoft.Json.JsonProperty("expires_in")]
        public long Expires { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public DateTime ExpiresTime => DateTimeUtil.FromUnixTimestamp(this.Expires, false).ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }

    /// <summary>
    /// Vehicle set returned by GetDevice. Id is a long that stays 0 when the key is missing,
    /// because null values are ignored.
    /// </summary>
    public class TransvaleData
    {
        [Newtonsoft.Json.JsonProperty("idConjunto")]
        public long Id { get; set; }

        [Newtonsoft.Json.JsonProperty("cpfMotorista")]
        public string? DriverDocument { get; set; }

        [Newtonsoft.Json.JsonProperty("nomeMotorista")]
        public string? DriverName { get; set; }

        [Newtonsoft.Json.JsonProperty("cavalo")]
        public string CurrentPlate { get; set; }

        [Newtonsoft.Json.JsonProperty("code")]
        public int Code { get; set; }

        [Newtonsoft.Json.JsonProperty("cause")]
        public string Cause { get; set; }

        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// One expense row; every field, including dates, quantity and value, is kept as the raw string
    /// from the response.
    /// </summary>
    public class TransvaleExpenseRecord
    {
        [Newtonsoft.Json.JsonProperty("recid")]
        public string RecordId { get; set; }

        [Newtonsoft.Json.JsonProperty("co_fornecedor")]
        public string Supplier { get; set; }

        [Newtonsoft.Json.JsonProperty("co_cnpjfornecedor")]
        public string SupplierCnpj { get; set; }

        [Newtonsoft.Json.JsonProperty("co_empresa")]
        public string Company { get; set; }

        [Newtonsoft.Json.JsonProperty("co_centroCusto")]
        public string CostCenter { get; set; }

        [Newtonsoft.Json.JsonProperty("co_placa")]
        public string Plate { get; set; }

        [Newtonsoft.Json.JsonProperty("co_marca")]
        public string Brand { get; set; }

        [Newtonsoft.Json.JsonProperty("co_modelo")]
        public string Model { get; set; }

        [Newtonsoft.Json.JsonProperty("co_fabric")]
        public string YearOfManufacture { get; set; }

        [Newtonsoft.Json.JsonProperty("co_anoModelo")]
        public string ModelYear { get; set; }

        [Newtonsoft.Json.JsonProperty("co_km")]
        public string Kilometers { get; set; }

        [Newtonsoft.Json.JsonProperty("co_motorista")]
        public string Driver { get; set; }

        [Newtonsoft.Json.JsonProperty("co_lancamento_despesa")]
        public string ExpenseEntry { get; set; }

        [Newtonsoft.Json.JsonProperty("co_tipo_despesa")]
        public string ExpenseType { get; set; }

        [Newtonsoft.Json.JsonProperty("co_data_emissao")]
        public string IssuanceDate { get; set; }

        /// <summary>
        /// Parses IssuanceDate as "dd/MM/yyyy HH:mm:ss" with the current culture and converts it
        /// with ToUtc for E_SOUTH_AMERICA_STANDARD_TIME. It throws when IssuanceDate is null or in
        /// another layout, and the private setter discards any value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DateTime ExpenseDateUTC
        {
            get => DateTime.ParseExact(this.IssuanceDate, "dd/MM/yyyy HH:mm:ss", null).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            private set { }
        }

        [Newtonsoft.Json.JsonProperty("co_data_lancamento")]
        public string EntryDate { get; set; }

        [Newtonsoft.Json.JsonProperty("co_item")]
        public string Item { get; set; }

        [Newtonsoft.Json.JsonProperty("co_observacao")]
        public string Observation { get; set; }

        [Newtonsoft.Json.JsonProperty("co_valor_doc")]
        public string DocumentValue { get; set; }

        [Newtonsoft.Json.JsonProperty("co_usuario")]
        public string User { get; set; }

        [Newtonsoft.Json.JsonProperty("co_quantidade")]
        public string Quantity { get; set; }
    }

    /// <summary>
    /// Expense response root holding the total count reported by the service and the records list,
    /// which is null if the key is missing.
    /// </summary>
    public class TranvaleExpenseRoot
    {
        [Newtonsoft.Json.JsonProperty("total")]
        public int Total { get; set; }

        [Newtonsoft.Json.JsonProperty("records")]
        public List<TransvaleExpenseRecord> Records { get; set; }
    }
}
