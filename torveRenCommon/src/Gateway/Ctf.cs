/*
 * Fetches fuel-transaction records from a SOAP 1.2 web service and turns them into typed objects.
 * GetTransactions builds the envelope with the stored login and password and hands it to Request.
 * Request posts it, takes the payload XML out of the named result element, converts it to JSON and
 * deserializes that. Failures while getting and reading the response are not thrown: Request
 * stores the caught exception in WebException or Exception, and ExceptionResponse turns whichever
 * is set into a user-facing Portuguese message. Both are cleared at the start of every request, so
 * they describe only the latest call.
 */
using System.Globalization;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway
{
    public class Ctf
    {
        /// <summary>
        /// Set by Request to any error other than a WebException from the last call, and null after
        /// a successful one.
        /// </summary>
        public System.Exception? Exception { get; set; }
        /// <summary>
        /// Kept apart from Exception so that ExceptionResponse can recognise a protocol error.
        /// </summary>
        private WebException? WebException { get; set; }
        private readonly string? userName;
        private readonly string? password;
        private const string url = "https://www.portalctf.com.br/portalcopias/wscopia.asmx";

        public static string GoogleMapsLayerId => "1M57SLPvYTQ1Wql6-9Hh61KNwFsQ";

        /// <summary>
        /// Returns null when the last request stored no error. A ProtocolError status, meaning the
        /// server answered with an HTTP error code, is reported as wrong credentials. Any other
        /// failure gives a generic message quoting the exception text, and the web exception's
        /// message wins over Exception's.
        /// </summary>
        public string? ExceptionResponse
        {
            get
            {
                if (WebException == null && Exception == null)
                    return null;

                if (WebException?.Status == WebExceptionStatus.ProtocolError)
                    return "Usuário e Senha incorreta. Sua integração foi desabilitada.";

                string? error = WebException != null ? WebException.Message : Exception?.Message;
                return $"Ocorreu um erro e sua integração foi desabilitada. '{error}'";
            }
        }

        public Ctf(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        public CtfData? GetTransactions(int index, int templateCode, int limit = 10000)
        {
            var xml = new StringBuilder();
            xml.Append(@"<soap12:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap12=""http://www.w3.org/2003/05/soap-envelope"">");
            xml.Append(@"<soap12:Header>");
            xml.Append(@"<SoapLogin xmlns=""http://tempuri.org/"">");
            // Login and password are XML-escaped so that characters such as < or & do not break
            // the envelope. The integer parameters below need no escaping.
            xml.Append($"<login>{SecurityElement.Escape(userName)}</login>");
            xml.Append($"<senha>{SecurityElement.Escape(password)}</senha>");
            xml.Append("</SoapLogin>");
            xml.Append("</soap12:Header>");
            xml.Append("<soap12:Body>");
            xml.Append("<RecuperarCopia xmlns=\"http://tempuri.org/\">");
            xml.Append("<parametroCopia>");
            xml.Append($"<Ponteiro>{index}</Ponteiro>");
            xml.Append($"<CodTemplate>{templateCode}</CodTemplate>");
            xml.Append($"<QtdRegistro>{limit}</QtdRegistro>");
            xml.Append("</parametroCopia>");
            xml.Append("</RecuperarCopia>");
            xml.Append("</soap12:Body>");
            xml.Append(@"</soap12:Envelope>");
            // The op query names the SOAP operation. The result tag must match the element the
            // service returns, or the lookup in Request fails and is caught into Exception.
            return Request<CtfData>($"{url}?op=RecuperarCopia", xml.ToString(), "RecuperarCopiaResult");
        }

        private T? Request<T>(string endpoint, string body, string resultTag)
        {
            // Clearing both error slots first means ExceptionResponse reflects only this call.
            Exception = null;
            WebException = null;
            byte[] bytesBody = Encoding.UTF8.GetBytes(body);
            var webRequest = (HttpWebRequest)WebRequest.Create(endpoint);
            // ContentLength is the UTF-8 byte count, not the string length, so non-ASCII
            // characters in the credentials are counted correctly.
            webRequest.ContentLength = bytesBody.Length;
            webRequest.ContentType = "application/soap+XML";
            webRequest.Method = "POST";
            using (Stream request = webRequest.GetRequestStream())
            {
                request.Write(bytesBody, 0, bytesBody.Length);
            }
            // Stays empty if anything below fails, and deserializing an empty string gives null,
            // so a failed call returns null.
            string json = string.Empty;
            try
            {
                using (var response = (HttpWebResponse)webRequest.GetResponse())
                using (StreamReader rd = new StreamReader(response.GetResponseStream()!))
                {
                    string responseXml = rd.ReadToEnd();
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(responseXml);
                    // The result element's first child carries the payload as escaped text, so
                    // InnerText yields a second XML document that has to be parsed again.
                    responseXml = doc.GetElementsByTagName(resultTag).Item(0)!.FirstChild!.InnerText;
                    // Declaring the Json.NET namespace on the root lets the next replacement mark
                    // rows with json:Array="true". SerializeXmlNode then emits ABASTECIMENTOSRow
                    // as an array even when only one row comes back; without it a single row would
                    // become an object and would not bind to the List.
                    responseXml = responseXml.Replace(@"<ABASTECIMENTOS ", @"<ABASTECIMENTOS xmlns:json=""http://james.newtonking.com/projects/json"" ");
                    responseXml = responseXml.Replace(@"<ABASTECIMENTOSRow", @"<ABASTECIMENTOSRow json:Array=""true""");
                    doc.LoadXml(responseXml);
                    // omitRootObject drops the ABASTECIMENTOS wrapper. The JSON top level then
                    // holds the root's attributes, prefixed with @ as in @ULTIMO_PONTEIRO, and its
                    // row elements, which CtfData binds directly.
                    json = JsonConvert.SerializeXmlNode(doc, Newtonsoft.Json.Formatting.None, true);
                }
            }
            catch (WebException webException)
            {
                WebException = webException;
            }
            catch (System.Exception exception)
            {
                Exception = exception;
            }
            // Every value converted from XML arrives as a JSON string, so the fixed date pattern
            // and the pt-BR culture govern how text becomes the DateTime and numeric fields.
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = new CultureInfo("pt-BR"),
            });
        }

        /// <summary>
        /// One page of results: the root attribute plus the list of rows.
        /// </summary>
        public class CtfData
        {
            [JsonProperty("@ULTIMO_PONTEIRO")]
            public int UltimoIndice { get; set; }

            [JsonProperty("ABASTECIMENTOSRow")]
            public List<CtfAbastecimento> Abastecimentos { get; set; } = null!;
        }

        public class CtfAbastecimento
        {
            [JsonProperty("INDICE")]
            public int Indice { get; set; }

            [JsonProperty("NUMABAST")]
            public int NumeroAbastecimento { get; set; }

            [JsonProperty("MOTORISTA")]
            public string Motorista { get; set; } = null!;

            [JsonProperty("PLACA")]
            public string Placa { get; set; } = null!;

            [JsonProperty("KM")]
            public int Km { get; set; }

            [JsonProperty("QTD")]
            public float Quantidade { get; set; }

            [JsonProperty("PU")]
            public float PrecoUnitario { get; set; }

            [JsonProperty("TOTAL")]
            public float ValorTotal { get; set; }

            [JsonProperty("DATA_ABASTECIMENTO")]
            public DateTime DataAbastecimento { get; set; }

            [JsonProperty("POSTO_FANTASIA")]
            public string? NomePosto { get; set; }

            [JsonProperty("CGC")]
            public string Cnpj { get; set; } = null!;

            [JsonProperty("C")]
            public string CodigoCombustivel { get; set; } = null!;

            /// <summary>
            /// Maps the one-letter fuel code to a name. The code is trimmed first, and the trimmed
            /// value is written back, so a padded code like "A " still matches. Unknown codes give
            /// INDEFINIDO.
            /// </summary>
            [JsonIgnore]
            public string NomeCombustivel
            {
                get
                {
                    this.CodigoCombustivel = this.CodigoCombustivel.Trim();
                    switch (this.CodigoCombustivel)
                    {
                        case "A":
                            return "DIESEL";
                        case "B":
                            return "GASOLINA";
                        case "C":
                            return "ALCOOL";
                        case "D":
                            return "GASOLINA ADITIVADA";
                        case "E":
                            return "ALCOOL ADITIVADO";
                        case "F":
                            return "GASOLINA PREMIUM";
                        case "G":
                            return "GAS VEICULAR";
                        case "H":
                            return "DIESEL ADITIVADO ";
                        case "R":
                            return "DIESEL S50";
                        case "S":
                            return "DIESEL S10";
                        case "T":
                            return "DIESEL S10 ADITIVADO";
                        case "U":
                            return "ARLA";
                        default:
                            return "INDEFINIDO";
                    }
                }
            }
        }
    }
}
