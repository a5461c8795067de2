/*
 * Reads employees and expense records from the travel API with OAuth client-credentials bearer
 * tokens. The constructor fetches the first token. Each getter builds a fresh RestClient from the
 * current token, so a token replaced by AuthenticateWithCredentials is used on the next request.
 * Each public getter forwards to a private overload with retry set, which on a 401
 * re-authenticates and calls itself once with retry off. Errors are logged and turned into a null
 * result; GetAll pages through expenses by calling ProcessOnFlyRequest for every page after the
 * first.
 */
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
/// Gateway that reads employees and expenses from the travel platform. Each instance holds its
/// own token, obtained with its own credentials.
/// </summary>
public class OnFly
{
    private const string url = "https://api.onfly.com.br/";

    private readonly string userName;
    private readonly string password;

    private string? token;

    /// <summary>
    /// Shared GET request reused by every call; the URL and bearer header come from each new
    /// client, not from this object.
    /// </summary>
    private readonly RestRequest defaultRequest = new()
    {
        Method = Method.Get,
        RequestFormat = DataFormat.Json
    };

    public Exception? Exception { get; set; }
    private WebException? WebException { get; set; }
    /// <summary>
    /// WebException is checked first, so when both are set its message is used. A protocol error
    /// gets the fixed wrong-credentials text instead of a message, and null means no error is
    /// recorded.
    /// </summary>
    public string? ExceptionResponse
    {
        get
        {
            if (WebException == null && Exception == null)
                return null;

            if (WebException?.Status == WebExceptionStatus.ProtocolError)
                return "Usuário e Senha incorreta. Sua integração foi desabilitada.";

            var message = WebException != null ? WebException.Message : Exception!.Message;
            return $"Ocorreu um erro e sua integração foi desabilitada. '{message}'";
        }
    }

    /// <summary>
    /// The token field is always null here, so construction always makes a token request; a failed
    /// one is only logged, and the instance is still created with no token.
    /// </summary>
    public OnFly(string userName, string password)
    {
        this.userName = userName;
        this.password = password;
        // Authenticates with the credentials passed here when no token is held yet.
        if (string.IsNullOrEmpty(token))
            AuthenticateWithCredentials();
    }

    /// <summary>
    /// Same client-credentials flow, with scope set to *. access_token is read from the root JSON
    /// object once First shows it has a property, and a non-200 or empty reply only logs.
    /// </summary>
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

            var token = JObject.Parse(response.Content).First;


            if (token == null || response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Erro ao identificar", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return;
            }


            // On failure the token is left untouched.
            this.token = token.Parent?["access_token"]?.ToString();
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
        }
    }

    public List<EmployeesData>? GetAllEmployees() => GetAllEmployees(true);

    /// <summary>
    /// Reads one page of at most 200 employees, with document and group included; a null body makes
    /// employee! throw, so null is returned through the catch.
    /// </summary>
    private List<EmployeesData>? GetAllEmployees(bool retry)
    {
        try
        {
            var client = new RestClient(new RestClientOptions($"{url}employees?include=document,group&perPage=200")
            {
                Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token!, "Bearer")
            });

            var response = client.Execute(defaultRequest);

            if (retry && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                AuthenticateWithCredentials();
                // The call is retried once; a second 401 is reported as a failed status.
                return GetAllEmployees(false);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }

            var employee = JsonConvert.DeserializeObject<EmployeesDto>(response.Content);


            return employee!.Data;
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            return null;
        }
    }

    /// <summary>
    /// Returns the combined expense list for the occurrence date range (dates sent as yyyy-MM-dd),
    /// or null on any failure.
    /// </summary>
    public object? GetAll(DateTime startDate, DateTime endDate) => GetAll(startDate, endDate, true);

    private object? GetAll(DateTime startDate, DateTime endDate, bool retry)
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

            if (retry && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                AuthenticateWithCredentials();
                return GetAll(startDate, endDate, false);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }

            // The first page's Data is copied into a new list that later pages are appended to;
            // TotalPages comes from this first response's pagination meta.
            var onFly = JsonConvert.DeserializeObject<OnFlyDto>(response.Content);
            var expenditure = new List<OnFlyDtoData>(onFly!.Data);

            // With i starting at 1 and the page at i + 1, the loop requests pages 2 to TotalPages.
            // For TotalPages = 3 that is pages 2 and 3.
            for (int i = 1; i < onFly.Meta.Pagination.TotalPages; i++)
            {
                var newUrl =
                    $"{url}expense/expenditure?sortBy=id&sortOrder=DESC&paginate=true&page={i + 1}&perPage=200&startOccurrenceDate={startDate:yyyy-MM-dd}&endOccurrenceDate={endDate:yyyy-MM-dd}&include=permissions,expenditureType,rdv,user,fieldsUsed,fieldsUsed.field";
                // Each page goes through the public overload, so it gets its own single retry. If
                // a page returns null, AddRange throws and the catch makes the whole call return
                // null.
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
    /// Fetches a single expense page from a complete URL and returns its Data, or null on failure.
    /// </summary>
    public List<OnFlyDtoData>? ProcessOnFlyRequest (string url, DateTime startDate, DateTime endDate) => ProcessOnFlyRequest(url, startDate, endDate, true);

    /// <summary>
    /// Inside this overload the url parameter hides the base-address constant, so the request goes
    /// to the page URL passed in.
    /// </summary>
    private List<OnFlyDtoData>? ProcessOnFlyRequest (string url, DateTime startDate, DateTime endDate, bool retry)
    {
        try
        {
            var client = new RestClient(new RestClientOptions(url)
            {
                Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token!, "Bearer")
            });
            var response = client.Execute(defaultRequest);

            if (retry && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                AuthenticateWithCredentials();
                // The call is retried once, as in the other getters.
                return ProcessOnFlyRequest(url, startDate, endDate, false);
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Logger.CaptureMessage($"Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
            var onFly = JsonConvert.DeserializeObject<OnFlyDto>(response.Content);

            // Only the page's Data is returned; its pagination meta is dropped.
            return onFly!.Data;
        }
        catch (Exception ex)
        {
            Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            return null;
        }
    }
    
}
