/*
 * Wraps calls to the Brobot platform REST API for traffic fines, their documents, companies and
 * vehicles, using RestSharp and Newtonsoft.Json. Every data call builds a fresh RestClient on the
 * base url plus an endpoint and sends the constructor token in a "token" header. Calls pass
 * through GetResponse, which retries once after a throttle error. GetData and ExecuteRequest log
 * failures through Logger instead of throwing, so callers learn of errors only from null, false or
 * a non-OK StatusCode.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Net;

namespace _torveRen.Common.Gateway
{
    public class Brobot(string token)
    {
        private readonly string token = token;
        private const string url = "https://api.platform.brobot.com.br/";

        public Exception Exception { get; set; }
        private WebException WebException { get; set; }

        /// <summary>
        /// Returns null when neither exception is set. A protocol-level WebException yields the
        /// fixed credentials message. Otherwise the WebException message is used in preference to
        /// the Exception message.
        /// </summary>
        public string ExceptionResponse
        {
            get
            {
                if (WebException == null && Exception == null)
                    return null;

                if (WebException?.Status == WebExceptionStatus.ProtocolError)
                {
                    return "Usuário e Senha incorreta. Sua integração foi desabilitada.";
                }

                var exception = WebException != null ? WebException.Message : Exception.Message;
                return "Ocorreu um erro e sua integração foi desabilitada. '" + exception + "'";
            }
        }


        /// <summary>
        /// Posts scope "*" to the token endpoint. It only logs when the reply is non-OK or is a
        /// JSON object with no members. Parse errors are caught and logged, and the response
        /// content is not kept.
        /// </summary>
        public void AuthenticateWithCredentials()
        {
            try
            {
                var client = new RestClient("https://api.platform.brobot.com.br/oauth/token");
                var request = new RestRequest();
                request.Method = Method.Post;
                request.AddParameter("scope", "*");

                var response = client.Execute(request);

                if (JObject.Parse(response.Content).First == null || response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage("Erro ao identificar", Logger.LogLevel.ERROR, Log.Logger.Application.ALIVE);
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            }
        }

        /// <summary>
        /// Returns null on a non-OK status or any exception. It returns an empty string when the
        /// body deserializes but carries no Data.
        /// </summary>
        public string GetDocumentDownloadLink(string documentId)
        {

            try
            {
                var client = new RestClient(url + "cm-frotas/documentos/" + documentId + "/link/");
                var request = new RestRequest();
                request.Method = Method.Get;
                request.AddHeader("token", token);
                string link = string.Empty;

                var response = client.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return null;
                }
                var tickets = JsonConvert.DeserializeObject<BrobotDto<string>>(response.Content);

                if (tickets != null && tickets.Data != null)
                {
                    link = tickets.Data;
                }
                return link;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }

        /// <summary>
        /// Caller headers are added before the token header. Parameters go into the query string. A
        /// non-OK status yields a response with null Data and that status, while an exception
        /// yields null itself, so callers must check both.
        /// </summary>
        private BrobotResponse<T> GetData<T>(string endpoint, Dictionary<string, string> headers = null, Dictionary<string, object> parameters = null) where T : class
        {
            try
            {
                var client = new RestClient(url + endpoint);
                var request = new RestRequest();
                request.Method = Method.Get;
                RestResponse response;

                if (headers != null)
                {
                    foreach (var item in headers)
                    {
                        request.AddHeader(item.Key, item.Value);
                    }
                }

                request.AddHeader("token", token);

                if (parameters != null)
                {
                    foreach (var item in parameters)
                    {
                        request.AddParameter(item.Key, item.Value, ParameterType.QueryString);
                    }
                }

                response = GetResponse(HttpStatusCode.OK, client, request);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage($"BROBOT Content:{response.Content} | Status Code:{response.StatusCode} | Origin: GetData | Endpoint: {endpoint}", Logger.LogLevel.ERROR, Log.Logger.Application.ALIVE);
                    return new BrobotResponse<T>() { Data = null, StatusCode = response.StatusCode };
                }

                var tickets = JsonConvert.DeserializeObject<BrobotDto<List<T>>>(response.Content);

                return new BrobotResponse<T>() { Data = tickets.Data, StatusCode = response.StatusCode };
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }

        /// <summary>
        /// Succeeds only when the final status equals expectedStatusCode. For example, creation
        /// calls pass Created (201), so a 200 reply counts as failure. The body is serialized as
        /// JSON when given.
        /// </summary>
        private bool ExecuteRequest(string endpoint, Method method, HttpStatusCode expectedStatusCode = HttpStatusCode.OK, object? body = null)
        {
            try
            {
                var client = new RestClient(url + endpoint);
                var request = new RestRequest();
                request.Method = method;

                request.AddHeader("token", token);
                request.AddHeader("Content-Type", "application/json");
                
                if (body != null)
                {
                    request.AddJsonBody(body);
                }

                var response = GetResponse(expectedStatusCode, client, request);
                if (response.StatusCode != expectedStatusCode)
                {
                    Logger.CaptureMessage($"BROBOT Content:{response.Content} | Status Code:{response.StatusCode} | Origin: ExecuteRequest | Body: {body} | Endpoint: {endpoint}", Logger.LogLevel.ERROR, Log.Logger.Application.ALIVE);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the status is unexpected, the body is parsed as JSON and its "error" field is
        /// checked. On the throttle text the thread sleeps 10 seconds and the same request is sent
        /// once more; only that second response is returned. A body that is not JSON throws to the
        /// caller's catch.
        /// </summary>
        private static RestResponse GetResponse(HttpStatusCode expectedStatusCode, RestClient client, RestRequest request)
        {
            var response = client.Execute(request);

            if (response.StatusCode != expectedStatusCode)
            {
                dynamic json = JsonConvert.DeserializeObject<object>(response.Content);
                string error = json.error != null ? json.error.ToString() : string.Empty;
                if (error.Contains("Throttle limit reached"))
                {
                    System.Threading.Thread.Sleep(10000);
                    response = client.Execute(request);
                }
            }

            return response;
        }

        #region Multas

        /// <summary>
        /// Retorna uma lista com as multas
        /// </summary>
        public BrobotResponse<TicketData> GetAll(int days = 7, int page = 1)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("q[period_type]", "updated_at");
            // Asks for fines updated since `days` ago in UTC. With the defaults, that covers the
            // last 7 days, page 1, 200 per page.
            parameters.Add("q[start_date]", DateTimeUtil.UtcNow.AddDays(-days).ToString("yyyy-MM-ddTHH:mm:ssZ"));
            parameters.Add("methods[]", "formatted_issuing_authority");
            parameters.Add("page", page.ToString());
            parameters.Add("per_page", "200");

            return GetData<TicketData>("cm-frotas/multas", null, parameters);
        }

        public BrobotResponse<BrobotDocument> GetDocuments(string fineId) => GetData<BrobotDocument>($"cm-frotas/multas/{fineId}/documentos/", null, null);

        #endregion

        #region Empresas
        /// <summary>
        /// Retorna lista com as empresas cadastradas
        /// </summary>
        public BrobotResponse<BrobotCompanyInfo> GetCompanies(int page = 1, int amoutPerPage = 10)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("page", page.ToString());
            // per_page is added as an int while page is sent as a string. Both end up as
            // query-string values.
            parameters.Add("per_page", amoutPerPage);
            return GetData<BrobotCompanyInfo>("api/v2/companies", null, parameters);
        }

        public bool CreateCompany(string name,
                                         string cnpj,
                                         string ie,
                                         string email,
                                         string uf,
                                         string phone,
                                         string company_type,
                                         string city_code,
                                         string im)
        {
            var body = new
            {
                name,
                cnpj,
                ie,
                email,
                uf,
                phone,
                company_type,
                city_code,
                im
            };

            // Field names in the anonymous object become the JSON keys, so the parameter names
            // must match the API's field names.
            return ExecuteRequest("api/v2/companies", Method.Post, HttpStatusCode.Created, body: body);
        }
        #endregion

        #region Veiculos

        /// <summary>
        /// Retorna lista de veiculos
        /// </summary>
        public BrobotResponse<BrobotVehicleInfo> GetVehicles(int page = 1, int amoutPerPage = 50)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("page", page.ToString());
            parameters.Add("per_page", amoutPerPage);
            return GetData<BrobotVehicleInfo>("api/v2/vehicles", null, parameters);
        }

        public bool CreateVehicle(string plate,
                                         string renavam,
                                         string cnpj,
                                         string chassi,
                                         string city_code,
                                         string uf)
        {
            var body = new
            {
                plate,
                renavam,
                cnpj,
                chassi,
                city_code,
                uf
            };

            return ExecuteRequest("api/v2/vehicles", Method.Post, HttpStatusCode.Created, body);
        }

        /// <summary>
        /// Uses the default expected status OK, unlike the creation calls, which expect Created.
        /// </summary>
        public bool DeleteVehicle(string vehicleId) => ExecuteRequest($"api/v2/vehicles/{vehicleId}", Method.Delete);

        #endregion
    }
}
