/*
 * Posts a contract-scoped query to the remote fleet transaction service and turns the JSON reply
 * into a list of ValeCardTransactionData. Failures while reading the response are not thrown.
 * Request stores them in WebException or Exception and returns an empty string, so GetTransactions
 * yields no list. Callers read ExceptionResponse afterwards, and each call clears the earlier
 * error first.
 */
#region  using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;

#endregion

namespace _torveRen.Common.Gateway
{
	public class ValeCard
	{
		private const string url = "https://kissapi.valecard.com.br/core/services/frotaCliente";
		private const string token = "<VALECARD_TOKEN>";
		private readonly string clientCode;
		/// <summary>
		/// Sent unchanged after "Basic"; no encoding is applied here.
		/// </summary>
		private readonly string apiToken;

		public ValeCard(string clientCode, string apiToken)
		{
			this.clientCode = clientCode;
			this.apiToken = apiToken;
		}

		public Exception Exception { get; set; }
		/// <summary>
		/// Kept apart from Exception so ExceptionResponse can check its Status.
		/// </summary>
		private WebException WebException { get; set; }

		public string ExceptionResponse
		{
			get
			{
				if (this.WebException == null && this.Exception == null)
				{
					return null;
				}

				// ProtocolError means the server answered with an error HTTP status; any such
				// status, not only a rejected login, gets this credentials message.
				if (this.WebException?.Status == WebExceptionStatus.ProtocolError)
				{
					return "Usuário e Senha incorreta. Sua integração foi desabilitada.";
				}

				var exceptionMessage = this.WebException != null ? this.WebException.Message : this.Exception.Message;
				return $"Ocorreu um erro e sua integração foi desabilitada. '{exceptionMessage}'";
			}
		}

		/// <summary>
		///     Retorna o BO de objetos vindos da integração vale card
		/// </summary>
		/// <returns>BO dos objetos retornados pela API da vale card</returns>
		public List<ValeCardTransactionData> GetTransactions()
		{
			var body = new ValeCardRquestBody
			{
				ContratoCliente = this.clientCode
			};

			var serializedBody = JsonConvert.SerializeObject(body);
			var models = Request($"{url}/buscartransacoesfrota", serializedBody);

			// DateFormatString does not affect DataTransacao, which is a string; DateTimeTransacao
			// parses it later.
			return JsonConvert.DeserializeObject<List<ValeCardTransactionData>>(models, new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore,
				DateFormatString = "yyyy-MM-dd HH:mm:ss",
				Culture = CultureInfo.InvariantCulture
			});
		}

		/// <summary>
		///     Faz a requisição
		/// </summary>
		/// <param name="endpoint">Endpoint da origem</param>
		/// <param name="body">Body da origem</param>
		/// <returns>Retorna o models à requisição</returns>
		private string Request(string endpoint, string body)
		{
			// Both recorded errors are cleared, so ExceptionResponse reflects only this call.
			this.Exception = null;
			this.WebException = null;
			var data = Encoding.UTF8.GetBytes(body);

			var request = (HttpWebRequest)WebRequest.Create(endpoint);
			request.ContentType = "application/json";
			request.Method = "POST";
			request.Headers.Add("Authorization", $"Basic {this.apiToken}");
			// The body is written before the try, so a failure while connecting or writing
			// propagates to the caller instead of being recorded.
			using (var stream = request.GetRequestStream())
			{
				stream.Write(data, 0, data.Length);
			}
			var responseString = string.Empty;

			try
			{
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					using (var streamResponse = new StreamReader(response.GetResponseStream()))
					{
						responseString = streamResponse.ReadToEnd();
					}
				}
			}
			catch (WebException webException)
			{
				// Because this catch is listed before the general one, it takes every
				// WebException, including error statuses raised by GetResponse.
				this.WebException = webException;
			}
			catch (Exception exception)
			{
				this.Exception = exception;
			}

			return responseString;
		}
	}
}
