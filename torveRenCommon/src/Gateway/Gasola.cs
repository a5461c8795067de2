/*
 * Fetches fuel supply records from a remote REST reporting API for a 30-day window and maps them
 * into GasolaData objects. GetTransactions builds the query URL, and Request performs a
 * synchronous GET that sends the stored token as the Authorization header. The JSON body is then
 * deserialized into a list. Errors are not thrown: Request stores them in the Exception property
 * and returns an empty body.
 */
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace _torveRen.Common.Gateway
{
    public class Gasola
    {
        #region Private Vars

        private const string url = "https://api.gasola.net/";
        private readonly string token;

        #endregion Private Vars

        #region Properties

        /// <summary>
        /// Holds the error from the latest request, or null when it succeeded. Check it after
        /// GetTransactions, because a failed call just yields no data.
        /// </summary>
        public Exception? Exception { get; set; }

        #endregion Properties

        #region Constructors

        public Gasola(string token)
        {
            this.token = token;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Both ends of the window are converted with ToUtc for E_SOUTH_AMERICA_STANDARD_TIME and
        /// written as yyyy-MM-ddTHH:mm:ssZ. For a start of 1 March, the end is 31 March at the same
        /// time of day.
        /// </summary>
        public List<GasolaData>? GetTransactions(DateTime startIn)
        {
            var request = Request($"{url}v1/integration/report/supply?startDate={startIn.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME):yyyy-MM-ddTHH:mm:ssZ}&endDate={startIn.AddDays(30).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME):yyyy-MM-ddTHH:mm:ssZ}");
            // Response dates are parsed as dd/MM/yyyy HH:mm with the invariant culture. JSON nulls
            // are skipped, so those properties keep their default values.
            return JsonConvert.DeserializeObject<List<GasolaData>?>(request, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DateFormatString= "dd/MM/yyyy HH:mm", Culture = System.Globalization.CultureInfo.InvariantCulture });
        }

        #endregion Public Methods

        #region Private Methods

        private string Request(string endpoint)
        {
            // Reset first so that Exception describes only this call.
            Exception = null;
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(endpoint);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";
            httpWebRequest.Headers.Add("Authorization", token ?? "");
            var result = string.Empty;
            try
            {
                // GetResponse also throws for error status codes, so those land in Exception and
                // the method returns an empty string.
                using var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using var streamReader = new StreamReader(httpResponse.GetResponseStream());
                result = streamReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                Exception = ex;
            }
            return result;
        }

        #endregion Private Methods
    }

    public class GasolaData
    {
        [JsonProperty("id")]
        public string? Id { get; set; }
        [JsonProperty("codigo")]
        public int Codigo { get; set; }
        [JsonProperty("placa")]
        public string? Placa { get; set; }
        [JsonProperty("usuario")]
        public string? Motorista { get; set; }
        [JsonProperty("matricula")]
        public string? Matricula { get; set; }
        [JsonProperty("cpf")]
        public string? Cpf { get; set; }
        [JsonProperty("cnpj")]
        public string? Cnpj { get; set; }
        [JsonProperty("posto")]
        public string? Posto { get; set; }
        [JsonProperty("dataConclusao")]
        public DateTime DataConclusao { get; set; }
        [JsonProperty("combustivel")]
        public string? Combustivel { get; set; }
        [JsonProperty("totalLitros")]
        public double TotalLitros { get; set; }
        [JsonProperty("valorPago")]
        public double ValorPago { get; set; }
        [JsonProperty("km")]
        public int Hodometro { get; set; }
        [JsonProperty("centroCusto")]
        public string? CentroCusto { get; set; }

    }
}
