/*
 * Fetches transaction records for one carrier code and date range with a single JSON POST through
 * RestSharp. It keeps the last failure so a caller can show a message after GetAll returns null.
 * GetAll clears both stored exceptions first. It stores a WebException for an unauthorized reply,
 * or for any WebException it catches, and stores any other exception separately. ExceptionResponse
 * turns whichever one is set into a text for the user.
 */
using System;
using System.Collections.Generic;
using System.Net;
using _torveRen.Common.Log;
using Newtonsoft.Json;
using RestSharp;

namespace _torveRen.Common.Gateway
{
    public class RedeFrota
	{
        const string url = "https://prd-redefrota-apim.azure-api.net/inteligencia/";
        private readonly string code;

        public Exception Exception { get; set; }
        private WebException WebException { get; set; }
        /// <summary>
        /// Null when the last GetAll succeeded or failed only with a non-OK, non-401 status. A
        /// ProtocolError WebException, which GetAll raises for 401, gives the fixed credentials
        /// message. Anything else embeds the exception's own message.
        /// </summary>
        public string ExceptionResponse
        {
            get
            {
                if (WebException == null && Exception == null)
                    return null;

                if (WebException?.Status == WebExceptionStatus.ProtocolError)
                    return "Usuário e Senha incorreta. Sua integração foi desabilitada.";

                string message = WebException != null ? WebException.Message : Exception.Message;
                return "Ocorreu um erro e sua integração foi desabilitada. '" + message + "'";
            }
        }

		private readonly string subscriptionKey = "YOUR_SUBSCRIPTION_KEY";

        public RedeFrota(string code)
        {
            this.code = code;
        }

        /// <summary>
        /// Returns null on every failure. code must parse as an int; otherwise int.Parse throws
        /// FormatException, which the general catch stores and logs.
        /// </summary>
        public List<RedeFrotaExpense> GetAll(DateTime startDate, DateTime endDate)
        {
            // Reset so that ExceptionResponse reflects only this call.
            Exception = null;
            WebException = null;
            try
            {
                RestClient client = new RestClient(url + "FormatoGestranTransacao");

                RestRequest request = new RestRequest()
                {
                    Method = Method.Post,
                    RequestFormat = DataFormat.Json
                };

                request.AddHeader("Ocp-Apim-Subscription-Key", subscriptionKey);
                request.AddHeader("Ocp-Apim-Trace", true);					
                // Both dates are formatted to the millisecond with a literal trailing Z, and the
                // carrier code is sent as a number.
                object body = new { codTransportadora = int.Parse(code), dataInicio = startDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), dataFim = endDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") };
                request.AddBody(body);

                var response = client.Execute(request);

                // A 401 is turned into a WebException so the first catch records it as a protocol
                // error; that path is not logged.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new WebException("Unauthorized", WebExceptionStatus.ProtocolError);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage("Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return null;
                }

                // CodigoTransacao and DataTransacao are non-nullable, so a null in either makes
                // deserialization throw, which lands in the general catch.
                return JsonConvert.DeserializeObject<List<RedeFrotaExpense>>(response.Content);
            }
            catch (WebException ex)
            {
                WebException = ex;
                return null;
            }
            catch (Exception ex)
            {
                Exception = ex;
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }

        public class RedeFrotaExpense
        {
            [JsonProperty("ownerId")]
            public string OwnerId { get; set; }

            [JsonProperty("codigoTransacao")]
            public long CodigoTransacao { get; set; }

            [JsonProperty("dataTransacao")]
            public DateTime DataTransacao { get; set; }

            [JsonProperty("numeroCartao")]
            public string NumeroCartao { get; set; }

            [JsonProperty("placa")]
            public string Placa { get; set; }

            [JsonProperty("quilometragem")]
            public int? Quilometragem { get; set; }

            [JsonProperty("tipoCombustivel")]
            public string TipoCombustivel { get; set; }

            [JsonProperty("litros")]
            public double? Litros { get; set; }

            [JsonProperty("valorTransacao")]
            public float? ValorTransacao { get; set; }

            [JsonProperty("odometro")]
            public int? Odometro { get; set; }

            [JsonProperty("estabelecimentoCNPJ")]
            public string EstabelecimentoCNPJ { get; set; }

            [JsonProperty("nomeReduzido")]
            public string NomeReduzido { get; set; }

            [JsonProperty("nomeCidade")]
            public string NomeCidade { get; set; }

            [JsonProperty("parcial")]
            public bool? Parcial { get; set; }

            [JsonProperty("cpfMotorista")]
            public string CpfMotorista { get; set; }

            [JsonProperty("requisicao")]
            public string Requisicao { get; set; }

            [JsonProperty("manifesto")]
            public string Manifesto { get; set; }
        }
	}
}
