using System.Net;
using _torveRen.Common.Domain;
using _torveRen.Common.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Authenticators.OAuth2;

namespace _torveRen.Common.Gateway;

/// <summary>
/// Gateway that reads employees and expenses from the travel platform. The token is static, so
/// every instance shares it, and the last authentication from any instance wins.
/// </summary>
public class OnFly
{
    private const string url = "https://api.onfly.com.br/";

    private readonly string userName;
    private readonly string password;

    private static string? token;

    private static readonly RestRequest defaultRequest = new()
    {
        Method = Method.Get,
        RequestFormat = DataFormat.Json
    };

    public Exception? Exception { get; set; }
    private WebException? WebException { get; set; }
    public string? ExceptionResponse
    {
        get
        {
            if (WebException == null && Exception == null)
                return null;

            // A protocol error is reported as bad credentials; any other failure reports the
            // exception message.
            if (WebException?.Status == WebExceptionStatus.ProtocolError)
                return "Usuário e Senha incorreta. Sua integração foi desabilitada.";

            var message = WebException != null ? WebException.Message : Exception!.Message;
            return $"Ocorreu um erro e sua integração foi desabilitada. '{message}'";
        }
    }

    public OnFly(string userName, string password)
    {
        this.userName = userName;
        this.password = password;
        // A token obtained by an earlier instance is reused, so credentials passed here are not
        // used until a 401 forces re-authentication.
        if (string.IsNullOrEmpty(token))
            AuthenticateWithCredentials();
    }

    public void AuthenticateWithCredentials()
    {
        try
        {
            var client = new RestClient($"{url}oauth/token");
            var request = new RestRequest
            {
                Method = Method.Post
            };

            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("scope", "*");
            request.AddParameter("client_id", userName);
            request.AddParameter("client_secret", password);

            var response = client.Execute(request);

            // Parse runs before the status check, so a non-JSON error body throws and is logged by
            // the catch.
            var token = JObject.Parse(response.Content).First;


            if (token == null || response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Erro ao identificar", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return;
            }


            // On failure the static token is left untouched.
            OnFly.token = token.Parent?["access_token"]?.ToString();
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
        }
    }

    public List<EmployeesData>? GetAllEmployees()
    {
        try
        {
            // Only one page of up to 200 employees is requested; no further pages are fetched
            // here.
            var client = new RestClient(new RestClientOptions($"{url}employees?include=document,group&perPage=200")
            {
                Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token!, "Bearer")
            });

            var response = client.Execute(defaultRequest);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                AuthenticateWithCredentials();
                // The retry recurses with no limit, so a persistent 401 keeps re-authenticating
                // and calling again.
                return GetAllEmployees();
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }

            var employee = JsonConvert.DeserializeObject<EmployeesDto>(response.Content);


            // The null-forgiving access throws on a null body, and the catch turns that into a
            // null result.
            return employee!.Data;
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            return null;
        }
    }

    public object? GetAll(DateTime startDate, DateTime endDate)
    {
        try
        {
            var client =
                new RestClient(
                    new RestClientOptions(
                        $"{url}expense/expenditure?sortBy=id&sortOrder=DESC&paginate=true&page=1&perPage=200&startOccurrenceDate={startDate:yyyy-MM-dd}&endOccurrenceDate={endDate:yyyy-MM-dd}&include=permissions,expenditureType,rdv,user,fieldsUsed,fieldsUsed.field")
                    {
                        Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token!, "Bearer")
                    });
            var response = client.Execute(defaultRequest);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                AuthenticateWithCredentials();
                return GetAll(startDate, endDate);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }

            var onFly = JsonConvert.DeserializeObject<OnFlyDto>(response.Content);
            // Page 1 is copied first; the loop then requests the remaining pages.
            var expenditure = new List<OnFlyDtoData>(onFly!.Data);

            // With i starting at 1 and the page at i + 1, the loop requests pages 2 to TotalPages
            // + 1. For TotalPages = 3 that is pages 2, 3 and 4.
            for (int i = 1; i <= onFly.Meta.Pagination.TotalPages; i++)
            {
                var newUrl =
                    $"{url}expense/expenditure?sortBy=id&sortOrder=DESC&paginate=true&page={i + 1}&perPage=200&startOccurrenceDate={startDate:yyyy-MM-dd}&endOccurrenceDate={endDate:yyyy-MM-dd}&include=permissions,expenditureType,rdv,user,fieldsUsed,fieldsUsed.field";
                // A failed page returns null, and AddRange(null) throws, so one bad page makes the
                // whole call return null.
                expenditure.AddRange(ProcessOnFlyRequest(newUrl, startDate, endDate)!);
            }
            
            return expenditure;
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            return null;
        }
    }
    
    /// <summary>
    /// Fetches one page by full URL. startDate and endDate are passed only to the retry call and
    /// are not otherwise used.
    /// </summary>
    public List<OnFlyDtoData>? ProcessOnFlyRequest (string url, DateTime startDate, DateTime endDate)
    {
        try
        {
            var client = new RestClient(new RestClientOptions(url)
            {
                Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token!, "Bearer")
            });
            var response = client.Execute(defaultRequest);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                AuthenticateWithCredentials();
                // The retry recurses with no limit, as in the other getters.
                return ProcessOnFlyRequest(url, startDate, endDate);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
            var onFly = JsonConvert.DeserializeObject<OnFlyDto>(response.Content);

            return onFly!.Data;
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            return null;
        }
    }
    
}
