/*
 * Calls a remote REST endpoint with two credential headers and turns its JSON reply into a list of
 * bank billet account objects. The constructor derives the key header once, as a Base64
 * HMAC-SHA256 of the token keyed by the secret, and GetAll sends the stored token together with
 * that key. Failures are logged and returned as null, and ExceptionResponse turns a stored
 * exception into a user-facing message.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Log;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace _torveRen.Common.Gateway
{
    public class Frota162
    {
        #region Variables
        private const string urlAuthentication = " https://autenticacao.api.fabrika162.com.br";
        private const string url = " https://autenticacao.api.fabrika162.com.br";

        public Exception? Exception { get; set; }
        private readonly string Token;
        private readonly string SecretKey;
        private readonly string Key;
        private WebException? WebException { get; set; }
        public string? ExceptionResponse
        {
            get
            {
                // The result is null only when neither exception is set, and a WebException's
                // message takes precedence over Exception below.
                if ((WebException == null) && (Exception == null)) return null;
                // ProtocolError means the server answered with an error status, which is reported
                // as wrong credentials.
                if (WebException?.Status == WebExceptionStatus.ProtocolError) return "Usuário e Senha incorreta. Sua integração foi desabilitada.";
                return $"Ocorreu um erro e sua integração foi desabilitada. '{(WebException != null ? WebException.Message : Exception!.Message)}'";
            }
        }

        #endregion Variables

        #region Constructors

        public Frota162(string token, string secretKey)
        {
            Token = token;
            SecretKey = secretKey;
            // The key is computed once here, and even an empty token or secret yields a
            // 44-character Base64 string, since the hash is 32 bytes.
            Key = GenerateHMACSHA256(token, secretKey);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Both strings are UTF-8 encoded, with the secret used as the HMAC key and the token as
        /// the hashed message.
        /// </summary>
        private static string GenerateHMACSHA256(string token, string secretKey)
        {
            byte[] secretKeyBytes = Encoding.UTF8.GetBytes(secretKey);
            byte[] tokenBytes = Encoding.UTF8.GetBytes(token);
            using var hmac = new HMACSHA256(secretKeyBytes);
            byte[] hashBytes = hmac.ComputeHash(tokenBytes);
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Only the headers are set, with no body, and the URL comes from the RestClient that
        /// executes the request.
        /// </summary>
        public RestRequest GenericRestRequest(Method method, string token, string key)
        {
            var rq = new RestRequest { Method = method };
            rq.AddHeader("Authorization", token);
            rq.AddHeader("Key", key);
            rq.AddHeader("Content-Type", "application/json");
            return rq;
        }

        public List<KobanaBankBilletAccounts>? GetAll()
        {
            try
            {
                // cliente configurado com informações de POST ou GET, nossa URL base da api, entre outras.
                var client = new RestClient($"{url}/webhooks-errors");
                // Cria a requisição para consumir a API
                var request = GenericRestRequest(Method.Post, Token, Key);
                // envia e espera a resposta da API
                var response = client.Execute(request);
                // Any status other than 200, including other 2xx codes, is logged and returns null
                // instead of throwing.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage("Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return null;
                }
                // A null body makes DeserializeObject throw, which the catch below handles, and a
                // JSON body of "null" returns null.
                return JsonConvert.DeserializeObject<List<KobanaBankBilletAccounts>>(response.Content!);
            }
            catch (Exception ex)
            {
                // Network and parse errors are logged and not rethrown, and the Exception property
                // is left unchanged.
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }

        #endregion Methods
    }
}
