/*
 * Talks to a SOAP fuel-card web service over one static HttpClient. Auth posts the client id, user
 * and password and keeps the returned token and service version in private fields.
 * GetFleetUsageAsync embeds those values in a fleet-usage query and parses the reply into
 * FleetUsage objects. Each request goes through MakeSoapRequestAsync, and failures are kept in the
 * public Exception property. Auth must run before a query, and a query that reports the
 * invalid-token code triggers one re-authentication and one repeat.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Threading.Tasks;
using static _torveRen.Common.Data.Api.SemParar;

namespace _torveRen.Common.Gateway;

public class SemParar
{
    /// <summary>
    /// _username and _password are read only by CreateAuthSoapEnvelope, while _clientId goes into
    /// both envelopes.
    /// </summary>
    private string _username { get; set; }
    private string _password { get; set; }
    private string _clientId { get; set; }
    /// <summary>
    /// Token and version stay null until an Auth succeeds, and the fleet envelope embeds both, so
    /// queries depend on a prior Auth.
    /// </summary>
    private string _token { get; set; }
    private string _version { get; set; }

    /// <summary>
    /// Holds the latest failure from a request or from Auth. Nothing resets it after a later
    /// success, so check it right after the call in question.
    /// </summary>
    public Exception Exception { get; set; }
    
    /// <summary>
    /// Maps the login-failure code to a fixed Portuguese message for end users. Any other message
    /// passes through unchanged, and the result is null when no exception was stored.
    /// </summary>
    public string? ExceptionResponse => Exception?.Message == InvalidLogin ? "Ocorreu um erro de autenticação e sua integração foi desabilitada" : Exception?.Message;

    public const string InvalidLogin = "AUTEXC006";
    /// <summary>
    /// GetFleetUsageAsync throws this code bare, without a prefix, so that the filter in
    /// ExecuteWithTokenRetryAsync can match the message exactly.
    /// </summary>
    private const string InvalidToken = "GENEXC002";
    private const string Url = "https://ws.sempararempresas.com.br/SemPararCombustivel.asmx?wsdl";
    
    // Usando HttpClient para melhor eficiência
    private static readonly HttpClient _httpClient = new HttpClient();

    public SemParar(string username, string password, string clientId)
    {
        _username = username;
        _password = password;
        _clientId = clientId;
    }
    
    /// <summary>
    /// Posts the envelope as UTF-8 text/xml with the SOAPAction header and returns the raw reply
    /// body. A non-success status or a transport error is stored in Exception and then rethrown, so
    /// the caller sees it both in the property and as a thrown exception.
    /// </summary>
    private async Task<string> MakeSoapRequestAsync(string soapEnvelope, string soapAction)
    {
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Url)
            {
                Content = new StringContent(soapEnvelope, Encoding.UTF8, "text/xml")
            };

            request.Headers.Add("SOAPAction", soapAction);

            var response = await _httpClient.SendAsync(request);

            if (!response.IsSuccessStatusCode)
                throw new Exception($"Erro na requisição SOAP SemParar: {response.Content}");

            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception ex)
        {
            Exception = ex;
            throw;
        }
    }

    /// <summary>
    /// Método assíncrono para autenticar o cliente na SemParar
    /// </summary>
    public async Task Auth()
    {
        // Every failure here is caught below and left in Exception, whether it comes from the
        // network, the HTTP status, malformed XML or a service exception code. Auth itself
        // therefore never throws, and callers must inspect the property afterwards.
        var soapEnvelope = CreateAuthSoapEnvelope();
        var soapAction = "https://ws.rodocred.com.br/AutenticarCliente";

        try
        {
            var response = await MakeSoapRequestAsync(soapEnvelope, soapAction);
            var authResponse = ParseAuthResponse(response);
            
            // A present exception code means the login was refused. Throwing the bare code makes
            // it the stored message, which ExceptionResponse compares with InvalidLogin.
            if (authResponse.ExceptionCode is not null)
                throw new Exception(authResponse.ExceptionCode);
                
            // The fields are replaced only on success, so a failed Auth leaves the values from any
            // earlier call in place.
            _version = authResponse.Version;
            _token = authResponse.Token;
        }
        catch (Exception ex)
        {
            Exception = ex;
        }
    }

    private string CreateAuthSoapEnvelope()
    {
        return $@"<?xml version=""1.0"" encoding=""utf-8""?>
                <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
                  <soap:Body>
                    <AutenticarClienteRequest xmlns=""https://ws.rodocred.com.br/"">
                      <IdCliente>{_clientId}</IdCliente>
                      <UsuarioIntegracao>{_username}</UsuarioIntegracao>
                      <SenhaIntegracao>{_password}</SenhaIntegracao>
                    </AutenticarClienteRequest>
                  </soap:Body>
                </soap:Envelope>";
    }

    /// <summary>
    /// Any missing element leaves its field null instead of failing, but malformed XML makes
    /// LoadXml throw.
    /// </summary>
    private SemPararAuthResponse ParseAuthResponse(string soapResponse)
    {
        var response = new SemPararAuthResponse();
        var doc = new XmlDocument();

        doc.LoadXml(soapResponse);
        // XPath needs these prefixes because unprefixed names match only elements in no namespace,
        // and every element in the reply body sits in the service namespace.
        var nsManager = new XmlNamespaceManager(doc.NameTable);
        nsManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
        nsManager.AddNamespace("ws", "https://ws.rodocred.com.br/");

        var statusRetorno = doc.SelectSingleNode("//soap:Body/ws:AutenticarClienteResponse/ws:RetornoMensagem/ws:StatusRetorno", nsManager);
        response.Status = statusRetorno?.InnerText;

        var excecao = doc.SelectSingleNode("//soap:Body/ws:AutenticarClienteResponse/ws:RetornoMensagem/ws:Excecao/ws:CodigoExcecao", nsManager);
        response.ExceptionCode = excecao?.InnerText;

        var identificacao = doc.SelectSingleNode("//soap:Body/ws:AutenticarClienteResponse/ws:RetornoMensagem/ws:IdentificacaoIntegracao", nsManager);
        if (identificacao is not null)
        {
            var idCliente = identificacao.SelectSingleNode("ws:IdCliente", nsManager);
            response.ClientId = idCliente?.InnerText;
            
            var token = identificacao.SelectSingleNode("ws:TokenAutenticacao", nsManager);
            response.Token = token?.InnerText;
            
            var versao = identificacao.SelectSingleNode("ws:VersaoServico", nsManager);
            response.Version = versao?.InnerText;
        }

        return response;
    }

    /// <summary>
    /// Dates are written as year-month-day only, so any time of day in startDate or endDate is
    /// dropped.
    /// </summary>
    private string CreateFleetUsageSoapEnvelope(DateTime startDate, DateTime endDate, string tipoUtilizacao, string tipoTransacao)
    {
        return $@"<?xml version=""1.0"" encoding=""utf-8""?>
                <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
                  <soap:Body>
                    <ConsultarUtilizacaoFrotaRequest xmlns=""https://ws.rodocred.com.br/"">
                      <IdentificacaoIntegracao>
                        <IdCliente>{_clientId}</IdCliente>
                        <TokenAutenticacao>{_token}</TokenAutenticacao>
                        <VersaoServico>{_version}</VersaoServico>
                      </IdentificacaoIntegracao>
                      <PeriodoUtilizacao>
                        <DataInicio>{startDate:yyyy-MM-dd}</DataInicio>
                        <DataFim>{endDate:yyyy-MM-dd}</DataFim>
                      </PeriodoUtilizacao>
                      <TipoUtilizacao>{tipoUtilizacao}</TipoUtilizacao>
                      <TipoTransacao>{tipoTransacao}</TipoTransacao>
                    </ConsultarUtilizacaoFrotaRequest>
                  </soap:Body>
                </soap:Envelope>";
    }

    private FleetUsageResponse ParseFleetUsageResponse(string soapResponse)
    {
        var response = new FleetUsageResponse();
        var doc = new XmlDocument();

        doc.LoadXml(soapResponse);
        var nsManager = new XmlNamespaceManager(doc.NameTable);
        nsManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
        nsManager.AddNamespace("ws", "https://ws.rodocred.com.br/");

        var statusRetorno = doc.SelectSingleNode("//soap:Body/ws:ConsultarUtilizacaoFrotaResponse/ws:RetornoMensagem/ws:StatusRetorno", nsManager);
        response.Status = statusRetorno?.InnerText;

        // Here the exception code is read from inside the status element, which is a different
        // path from the one ParseAuthResponse uses.
        var excecao = doc.SelectSingleNode("//soap:Body/ws:ConsultarUtilizacaoFrotaResponse/ws:RetornoMensagem/ws:StatusRetorno/ws:Excecao/ws:CodigoExcecao", nsManager);
        response.ExceptionCode = excecao?.InnerText;

        var utilizacaoList = doc.SelectNodes("//soap:Body/ws:ConsultarUtilizacaoFrotaResponse/ws:ListaUtilizacaoFrota", nsManager);
        if (utilizacaoList is not null)
        {
            foreach (XmlNode node in utilizacaoList)
            {
                // Amounts are parsed with the invariant culture, so a dot is the decimal
                // separator. They are rounded to two places with banker's rounding, so "2.345"
                // becomes 2.34. A missing or unparsable amount or quantity becomes 0. The date is
                // parsed with the current culture and becomes DateTime.MinValue when parsing
                // fails.
                var fleetUsage = new FleetUsage
                {
                    Id = node.SelectSingleNode("ws:IdOperacao", nsManager)?.InnerText,
                    UtilizationType = node.SelectSingleNode("ws:TipoUtilizacao", nsManager)?.InnerText,
                    Value = decimal.TryParse(node.SelectSingleNode("ws:ValorOperacao", nsManager)?.InnerText, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var value) ? Math.Round(value, 2) : 0,
                    Date = DateTime.TryParse(node.SelectSingleNode("ws:DataOperacao", nsManager)?.InnerText, out var date) ? date : DateTime.MinValue,
                    Quantity = decimal.TryParse(node.SelectSingleNode("ws:QtdeLitros", nsManager)?.InnerText, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var quantity) ? Math.Round(quantity, 2) : 0,
                    Code = node.SelectSingleNode("ws:CodigoProduto", nsManager)?.InnerText,
                    Description = node.SelectSingleNode("ws:DescricaoProduto", nsManager)?.InnerText,
                    CardNumber = node.SelectSingleNode("ws:NumeroCartao", nsManager)?.InnerText,
                    TransactionTyp = node.SelectSingleNode("ws:TipoTransacao", nsManager)?.InnerText,
                    Plate = node.SelectSingleNode("ws:PlacaVeiculo", nsManager)?.InnerText,
                    DriverDocument = node.SelectSingleNode("ws:CPFMotorista", nsManager)?.InnerText,
                    DriverName = node.SelectSingleNode("ws:NomeMotorista", nsManager)?.InnerText
                };
                response.UsageList.Add(fleetUsage);
            }
        }

        return response;
    }
    
    /// <summary>
    /// The query defaults go into the envelope unchanged. The invalid-token code is rethrown bare
    /// so the retry wrapper catches it, and any other code is wrapped in a Portuguese message and
    /// reaches the caller.
    /// </summary>
    public async Task<List<FleetUsage>> GetFleetUsageAsync(DateTime startDate, DateTime endDate, string tipoUtilizacao = "ABT", string tipoTransacao = "APR")
    {
        var soapAction = "https://ws.rodocred.com.br/ConsultarUtilizacaoFrota";

        return await ExecuteWithTokenRetryAsync(async () =>
        {
            // The envelope is built inside the operation so that the repeat after Auth picks up
            // the newly stored token instead of the rejected one.
            var soapEnvelope = CreateFleetUsageSoapEnvelope(startDate, endDate, tipoUtilizacao, tipoTransacao);
            var response = await MakeSoapRequestAsync(soapEnvelope, soapAction);
            var fleetUsageResponse = ParseFleetUsageResponse(response);

            if (!string.IsNullOrEmpty(fleetUsageResponse.ExceptionCode))
                throw new Exception(fleetUsageResponse.ExceptionCode == InvalidToken ? InvalidToken : $"Erro na consulta SemParar: {fleetUsageResponse.ExceptionCode}");

            return fleetUsageResponse.UsageList;
        });
    }
    
    /// <summary>
    /// Only a failure whose message equals the invalid-token code leads to Auth followed by exactly
    /// one more attempt. Any other exception passes through untouched. Because Auth swallows its
    /// own errors, the second attempt runs either way, and whatever it throws reaches the caller.
    /// </summary>
    private async Task<T> ExecuteWithTokenRetryAsync<T>(Func<Task<T>> operation)
    {
        try
        {
            return await operation();
        }
        catch (Exception ex) when (ex.Message == InvalidToken)
        {
            await Auth();
            return await operation();
        }
    }
}
