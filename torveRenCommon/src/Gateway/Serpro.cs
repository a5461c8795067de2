/*
 * Looks up registration data by CPF or CNPJ on a government REST gateway using RestSharp and
 * Newtonsoft.Json. Each kind of lookup has its own client credentials and its own cached bearer
 * token in static properties, so the cache is shared by the whole process. GetCnpjInfo and
 * GetCpfInfo fetch a token through GetBearerToken when none is cached or the cached one has
 * expired. They then call Request, which checks expiry again, sends the call, logs the reply and
 * returns the raw body for deserialization.
 */
using _torveRen.Common.Log;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Globalization;
using System.Text;

namespace _torveRen.Common.Gateway
{
    public static class Serpro
    {
        private const string url = "https://gateway.apiserpro.serpro.gov.br/";
        /// <summary>
        /// Null until the first lookup of that kind, then replaced by every GetBearerToken call for
        /// that kind.
        /// </summary>
        private static SerproAuth? SerproAuthCpf { get; set; }
        private static SerproAuth? SerproAuthCnpj { get; set; }
        private const string secretCnpj = "<SERPRO_CONSUMER_SECRET>";
        private const string keyCnpj = "<SERPRO_CONSUMER_KEY>";
        private const string secretCpf = "<SERPRO_CONSUMER_SECRET>";
        private const string keyCpf = "<SERPRO_CONSUMER_KEY>";

        /// <summary>
        /// Builds an OAuth client-credentials request: key and secret are joined by a colon,
        /// encoded as ASCII and then Base64 for the Basic header, and posted as a form. The reply's
        /// expires_in becomes an absolute ValidUntil, so 3600 means one hour after the clock
        /// reading here. Only CPF and CNPJ store the result.
        /// </summary>
        private static void GetBearerToken(string userId, TipoConsulta tipoConsulta)
        {
            var combined = tipoConsulta switch
            {
                TipoConsulta.CPF => keyCpf + ":" + secretCpf,
                TipoConsulta.CNPJ => keyCnpj + ":" + secretCnpj,
                _ => ""
            };

            var plainTextBytes = Encoding.ASCII.GetBytes(combined);
            var encodedString = System.Convert.ToBase64String(plainTextBytes);

            var request = new RestRequest { Method = Method.Post };
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Authorization", "Basic " + encodedString);
            request.AddParameter("grant_type", "client_credentials", ParameterType.GetOrPost);

            // Passing BEARER makes Request skip the token check, which would otherwise call back
            // into this method, and keeps the token reply out of the log.
            var serproAuth = JsonConvert.DeserializeObject<SerproAuth>(Request(userId, "token", request, TipoConsulta.BEARER), 
                                                                       new JsonSerializerSettings()
                                                                       {
                                                                           NullValueHandling  = NullValueHandling.Ignore,
                                                                           DateFormatString = "yyyy-MM-dd HH:mm:ss",
                                                                           Culture = CultureInfo.InvariantCulture
                                                                       });

            if (serproAuth is not null)
                serproAuth.ValidUntil = DateTimeUtil.Now.AddSeconds(serproAuth.ExpiresIn);

            switch (tipoConsulta)
            {
                case TipoConsulta.CPF:
                    SerproAuthCpf = serproAuth;
                    break;
                case TipoConsulta.CNPJ:
                    SerproAuthCnpj = serproAuth;
                    break;
            }
        }

        public static SerproInfoCnpj GetCnpjInfo(string userId, string cnpj)
        {
            // The refresh must happen here because the header below copies AccessToken now, and
            // the later check inside Request cannot change a header that is already built.
            if (SerproAuthCnpj is null || SerproAuthCnpj.ValidUntil < DateTimeUtil.Now)
                GetBearerToken(userId, TipoConsulta.CNPJ);

            var request = new RestRequest { Method = Method.Get };
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", "Bearer " + SerproAuthCnpj.AccessToken);

            // With NullValueHandling.Ignore, JSON nulls leave properties at their defaults, and
            // date strings are read in the year-first format with time of day.
            var serproInfoCnpj = JsonConvert.DeserializeObject<SerproInfoCnpj>(Request(userId, $"consulta-cnpj-df/v2/basica/{cnpj.OnlyNumbersAnLetters("")}", request, TipoConsulta.CNPJ), 
                                                                               new JsonSerializerSettings()
                                                                               {
                                                                                   NullValueHandling  = NullValueHandling.Ignore,
                                                                                   DateFormatString = "yyyy-MM-dd HH:mm:ss",
                                                                                   Culture = CultureInfo.InvariantCulture
                                                                               });

            // CapitalSocial is a long, so this is integer division: 150099 becomes 1500, dropping
            // the last two digits.
            if (serproInfoCnpj is not null)
                serproInfoCnpj.CapitalSocial /= 100;

            return serproInfoCnpj;
        }

        public static SerproInfoCpf GetCpfInfo(string userId, string cpf)
        {
            if (SerproAuthCpf is null || SerproAuthCpf.ValidUntil < DateTimeUtil.Now)
                GetBearerToken(userId, TipoConsulta.CPF);

            var request = new RestRequest { Method = Method.Get };
            request.AddHeader("accept", "application/json");
            request.AddHeader("Authorization", "Bearer " + SerproAuthCpf.AccessToken);

            // This reply's dates are parsed as day, month and year digits without separators,
            // unlike the CNPJ lookup.
            return JsonConvert.DeserializeObject<SerproInfoCpf>(Request(userId, $"consulta-cpf-df/v1/cpf/{cpf.OnlyNumbersAnLetters("")}", request, TipoConsulta.CPF), 
                                                                new JsonSerializerSettings()
                                                                {
                                                                    NullValueHandling  = NullValueHandling.Ignore,
                                                                    DateFormatString = "ddMMyyyy",
                                                                    Culture = CultureInfo.InvariantCulture
                                                                });
        }

        /// <summary>
        /// Each call creates a new RestClient for the full URL and returns the body as received.
        /// The log line records the user id and endpoint, and for token calls it records a
        /// placeholder instead of the body.
        /// </summary>
        private static string Request(string userId, string endpoint, RestRequest request, TipoConsulta tipoConsulta)
        {
            if (tipoConsulta is not TipoConsulta.BEARER)
                ValidateBearer(userId, tipoConsulta);

            var client = new RestClient(url + endpoint);
            var response = client.Execute(request);

            var loggedContent = tipoConsulta is TipoConsulta.BEARER ? "[token omitido]" : response.Content;
            Logger.CaptureMessage($"[SERPRO-API] UserId '{userId}' | Endpoint {endpoint} | {loggedContent}", Logger.LogLevel.INFO, Logger.Application.API);

            return response.Content;
        }

        /// <summary>
        /// Refreshes the cached token of the given kind when its ValidUntil has passed; any other
        /// kind leaves both caches unchanged.
        /// </summary>
        private static void ValidateBearer(string userId, TipoConsulta tipoConsulta)
        {
            switch (tipoConsulta)
            {
                case TipoConsulta.CPF when SerproAuthCpf.ValidUntil < DateTimeUtil.Now:
                case TipoConsulta.CNPJ when SerproAuthCnpj.ValidUntil < DateTimeUtil.Now:
                    GetBearerToken(userId, tipoConsulta);
                    break;
            }
        }
    }
}
