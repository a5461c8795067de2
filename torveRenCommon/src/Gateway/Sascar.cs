/*
 * Wraps three operations of a remote SOAP 1.1 web service that returns vehicle position, position
 * history and telemetry event data. Each public method builds a request envelope as text with
 * escaped credentials, sends it through Request as an HTTP POST, and deserializes the reply with
 * XmlSerializer through a nested Envelope, Body, response and return class chain, handing back the
 * list of return items. Request catches errors raised while sending and reading, records them on
 * the instance and returns null, and ExceptionResponse turns what was recorded into a Portuguese
 * message. Timestamps are sent and read as local times of a South American time zone, converted
 * through DateTimeUtil.
 */
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace _torveRen.Common.Gateway
{
    /// <summary>
    /// Each instance holds one pair of credentials and the errors recorded by its most recent
    /// Request call, so the error properties describe only the latest operation made through that
    /// instance.
    /// </summary>
    public class Sascar
    {
        /// <summary>
        /// All three operations post to this one address; the operation is chosen by the element
        /// name inside the SOAP body, not by the URL.
        /// </summary>
        private const string url = "https://sasintegra.sascar.com.br/SasIntegra/SasIntegraWSService?wsdl";
        private readonly string userName;
        private readonly string password;
        /// <summary>
        /// Set by Request for failures that are not a WebException; the public setter also lets
        /// callers set or clear it directly.
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// Holds a WebException only when it arrived without an HTTP response, because one with a
        /// response is read and returned as text instead.
        /// </summary>
        private WebException WebException { get; set; }

        /// <summary>
        /// A ProtocolError status yields a fixed text saying the user and password are wrong;
        /// otherwise, if either error is recorded, a generic text quoting the WebException message
        /// when present, else the other exception's message; with nothing recorded the result is
        /// null.
        /// </summary>
        public string ExceptionResponse => this.WebException?.Status == WebExceptionStatus.ProtocolError
                ? "Usuário e Senha incorreta. Sua integração foi desabilitada."
                : (this.WebException != null || this.Exception != null ? $"Ocorreu um erro e sua integração foi desabilitada. '{(WebException != null ? WebException.Message : Exception.Message)}'" : null);

        public Sascar(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// A quantity of 0 is sent as &lt;quantidade&gt;0&lt;/quantidade&gt;, while null
        /// interpolates as an empty string and sends an empty element.
        /// </summary>
        public List<SascarReturnData> GetPositions(int? quantity = 0)
        {
            //Envelope da requisição
            StringBuilder body = new StringBuilder();
            body.AppendLine("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"");
            body.AppendLine(@"xmlns:web=""http://webservice.web.integracao.sascar.com.br/"">");
            body.AppendLine(@"<soapenv:Header/>");
            body.AppendLine(@"<soapenv:Body>");
            body.AppendLine(@"<web:obterPacotePosicoesMotoristaComPlaca>");
            // SecurityElement.Escape replaces &, <, >, " and ' with entities, so a password such
            // as a<b is sent as a&lt;b and cannot break the envelope markup.
            body.AppendLine($"<usuario>{SecurityElement.Escape(userName)}</usuario>");
            body.AppendLine($"<senha>{SecurityElement.Escape(password)}</senha>");
            body.AppendLine($"<quantidade>{quantity}</quantidade>");
            body.AppendLine($"</web:obterPacotePosicoesMotoristaComPlaca>");
            body.AppendLine($"</soapenv:Body>");
            body.AppendLine(@"</soapenv:Envelope>");

            string xml = body.ToString();

            // The result can be a normal reply, an HTTP error body such as a SOAP fault, or null
            // after a failure that Request recorded.
            string response = Request(Sascar.url, xml);
            try
            {
                using StringReader stringReader = new StringReader(response);
                XmlSerializer serializer = new XmlSerializer(typeof(SascarPositionsEnvelope));
                // A fault envelope has no response element, so ResponseData deserializes as null
                // and reading Return throws, which lands in the catch below; a null response makes
                // the StringReader constructor throw and also lands there.
                return (serializer.Deserialize(stringReader) as SascarPositionsEnvelope).Body.ResponseData.Return;
            }
            catch (Exception exception)
            {
                // The SOAP faultstring becomes the message, or null when the response cannot be
                // parsed or has no fault, and the original error is kept as the inner exception.
                throw new Exception(ExtractFaultString(response), exception);
            }

        }

        /// <summary>
        /// Uses the same envelope layout as GetPositions but has no catch, so a null or fault
        /// response surfaces as the raw exception from the reader or deserializer, without the
        /// fault text.
        /// </summary>
        public List<SascarReturnData> GetPositionHistory(Interval interval, string vehicleId)
        {
            //Envelope da requisição
            StringBuilder body = new StringBuilder();
            body.AppendLine("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"");
            body.AppendLine(@"xmlns:web=""http://webservice.web.integracao.sascar.com.br/"">");
            body.AppendLine(@"<soapenv:Header/>");
            body.AppendLine(@"<soapenv:Body>");
            body.AppendLine(@"<web:obterPacotePosicaoMotoristaHistorico>");
            body.AppendLine($"<usuario>{SecurityElement.Escape(userName)}</usuario>");
            body.AppendLine($"<senha>{SecurityElement.Escape(password)}</senha>");
            // Each interval bound is first converted to the zone's local time, then written as
            // year-month-day with a zero-padded 24-hour time.
            body.AppendLine($"<dataInicio>{DateTimeUtil.ToLocal(interval.Start, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("yyyy-MM-dd HH:mm:ss")}</dataInicio>");
            body.AppendLine($"<dataFinal>{DateTimeUtil.ToLocal(interval.End, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("yyyy-MM-dd HH:mm:ss")}</dataFinal>");
            body.AppendLine($"<idVeiculo>{vehicleId}</idVeiculo>");
            body.AppendLine($"</web:obterPacotePosicaoMotoristaHistorico>");
            body.AppendLine($"</soapenv:Body>");
            body.AppendLine(@"</soapenv:Envelope>");

            string xml = body.ToString();

            using StringReader reader = new StringReader(Request(Sascar.url, xml));
            XmlSerializer serializer = new XmlSerializer(typeof(SascarPositionHistoryEnvelope));
            // As in GetPositions, a reply without the expected response element leaves
            // ResponseData null, so reading Return throws.
            return(serializer.Deserialize(reader) as SascarPositionHistoryEnvelope).Body.ResponseData.Return;
        }

        /// <summary>
        /// Returns event rows whose timestamps come as text in their own format, parsed later by
        /// SascarEventReturnData.GateTimeUTC.
        /// </summary>
        public List<SascarEventReturnData> GetTelemetryEvents(Interval interval, string vehicleId)
        {
            //Envelope da requisição
            StringBuilder body = new StringBuilder();
            body.AppendLine("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"");
            body.AppendLine(@"xmlns:web=""http://webservice.web.integracao.sascar.com.br/"">");
            body.AppendLine(@"<soapenv:Header/>");
            body.AppendLine(@"<soapenv:Body>");
            body.AppendLine(@"<web:obterEventoTelemetriaIntegracao>");
            body.AppendLine($"<usuario>{SecurityElement.Escape(userName)}</usuario>");
            body.AppendLine($"<senha>{SecurityElement.Escape(password)}</senha>");
            body.AppendLine($"<dataInicio>{DateTimeUtil.ToLocal(interval.Start, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("yyyy-MM-dd HH:mm:ss")}</dataInicio>");
            body.AppendLine($"<dataFinal>{DateTimeUtil.ToLocal(interval.End, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("yyyy-MM-dd HH:mm:ss")}</dataFinal>");
            body.AppendLine($"<idVeiculo>{vehicleId}</idVeiculo>");
            // The event filter is sent as one repeated idEventoList element per id; the eight ids
            // here are fixed and changing the set means editing these lines.
            body.AppendLine($"<idEventoList>212</idEventoList>");
            body.AppendLine($"<idEventoList>228</idEventoList>");
            body.AppendLine($"<idEventoList>229</idEventoList>");
            body.AppendLine($"<idEventoList>230</idEventoList>");
            body.AppendLine($"<idEventoList>231</idEventoList>");
            body.AppendLine($"<idEventoList>233</idEventoList>");
            body.AppendLine($"<idEventoList>235</idEventoList>");
            body.AppendLine($"<idEventoList>236</idEventoList>");
            body.AppendLine($"</web:obterEventoTelemetriaIntegracao>");
            body.AppendLine($"</soapenv:Body>");
            body.AppendLine(@"</soapenv:Envelope>");

            string xml = body.ToString();

            using StringReader reader = new StringReader(Request(Sascar.url, xml));
            XmlSerializer serializer = new XmlSerializer(typeof(SascarEventEnvelope));
            // Deserializes into the event envelope chain, which differs from the position chains
            // only in its response element name and return item type.
            return (serializer.Deserialize(reader) as SascarEventEnvelope).Body.ResponseData.Return;
        }

        /// <summary>
        /// Returns the response body as text, including the body of an HTTP error response, or null
        /// after a failure that was recorded instead.
        /// </summary>
        private string Request(string endpoint, string body)
        {
            // Both recorded errors are cleared, so ExceptionResponse reflects only this call.
            Exception = null;
            WebException = null;
            //Transforma o envelope em bytes para agregar ao FormContent da requisição posteriormente
            byte[] bytes = Encoding.UTF8.GetBytes(body);

            //Monta a requisição
            HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(endpoint);
            // ContentLength must be the UTF-8 byte count, not the string length: a character such
            // as é takes two bytes, so using body.Length would send a short length.
            request.ContentLength = bytes.Length;
            request.ContentType = "text/xml;charset=utf-8";
            // The SOAPAction header is sent with this literal value for every operation.
            request.Headers.Add("SOAPAction", "#POST");
            request.Method = "POST";


            //Submete a requisição
            try
            {
                //Injeta o envelope na requisição
                using (Stream stream = request.GetRequestStream())
                {
                    // The request stream is closed by the using block before GetResponse, which
                    // the request needs in order to send the body.
                    stream.Write(bytes, 0, bytes.Length);
                }

                //Inicia o contexto que guardará a resposta da requisição
                using HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using StreamReader reader = new StreamReader(response.GetResponseStream());
                return reader.ReadToEnd();

            }
            catch (WebException webException)
            {
                // An HTTP error status such as 500 with a SOAP fault body still carries a
                // response; its text is returned so callers can deserialize it or pull out the
                // faultstring, and nothing is recorded in this case.
                if (webException.Response != null)
                {
                    using HttpWebResponse errorResponse = (HttpWebResponse)webException.Response;
                    using StreamReader reader = new StreamReader(errorResponse.GetResponseStream());
                    return reader.ReadToEnd();

                }
                // Without a response, as with a timeout or name resolution failure, the exception
                // is recorded and control falls through to return null.
                this.WebException = webException;
            }
            catch (Exception e)
            {
                Exception = e;
            }
            return null;
        }

        /// <summary>
        /// Returns the text of the SOAP 1.1 faultstring, or null when the input is null, is not
        /// well-formed XML, or contains no Fault element.
        /// </summary>
        private string ExtractFaultString(string soapResponse)
        {
            try
            {
                // Carregar a string SOAP em um XmlDocument
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(soapResponse);

                // Definir namespaces para facilitar a busca
                var nsManager = new XmlNamespaceManager(doc.NameTable);
                // The S prefix binds the SOAP 1.1 envelope namespace; faultstring is left
                // unprefixed in the XPath because it is an unqualified child of Fault.
                nsManager.AddNamespace("S", "http://schemas.xmlsoap.org/soap/envelope/");

                // Localizar o nó <faultstring>
                var faultStringNode = doc.SelectSingleNode("//S:Fault/faultstring", nsManager);

                // Retornar o valor do nó ou null se não existir
                return faultStringNode?.InnerText;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Items of SascarReturnData.Events; all fields are int, so element text that is not an
        /// integer makes deserialization throw.
        /// </summary>
        public class SascarEventTelemetry
        {
            [XmlElement("idEvento")]
            public int EventId { get; set; }

            [XmlElement("tempoDuracao")]
            public int Duration { get; set; }

            [XmlElement("velocidadeMaximaEvento")]
            public int EventMaxSpeed { get; set; }
            
            [XmlElement("velocidadeReferencia")]
            public int ReferenceSpeed { get; set; }
        }



        /// <summary>
        /// XmlRoot matters only when a class is the document root; as a member, the XmlElement
        /// attribute on the owning property decides the element name and namespace.
        /// </summary>
        [XmlRoot(ElementName = "obterPacotePosicoesMotoristaComPlacaResponse", Namespace = "http://webservice.web.integracao.sascar.com.br/")]
        public class SascarPositionsResponseData
        {
            /// <summary>
            /// The empty namespace matches return elements that are unqualified even though their
            /// parent is in the service namespace.
            /// </summary>
            [XmlElement(ElementName = "return", Namespace = "")]
            public List<SascarReturnData> Return { get; set; }
        }

        [XmlRoot(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public class SascarPositionsBody
        {

            [XmlElement(ElementName = "obterPacotePosicoesMotoristaComPlacaResponse", Namespace = "http://webservice.web.integracao.sascar.com.br/")]
            public SascarPositionsResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// The document root must be Envelope in the SOAP 1.1 namespace, otherwise Deserialize
        /// throws InvalidOperationException.
        /// </summary>
        [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public class SascarPositionsEnvelope
        {

            [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
            public SascarPositionsBody Body { get; set; }
        }

        [XmlRoot(ElementName = "obterPacotePosicaoMotoristaHistoricoResponse", Namespace = "http://webservice.web.integracao.sascar.com.br/")]
        public class SascarPositionHistoryResponseData
        {
            [XmlElement(ElementName = "return", Namespace = "")]
            public List<SascarReturnData> Return { get; set; }
        }

        [XmlRoot(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public class SascarPositionHistoryBody
        {

            [XmlElement(ElementName = "obterPacotePosicaoMotoristaHistoricoResponse", Namespace = "http://webservice.web.integracao.sascar.com.br/")]
            public SascarPositionHistoryResponseData ResponseData { get; set; }
        }

        [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public class SascarPositionHistoryEnvelope
        {

            [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
            public SascarPositionHistoryBody Body { get; set; }
        }

        /// <summary>
        /// Shared by the positions and position history operations, which return rows of the same
        /// shape.
        /// </summary>
        [XmlRoot(ElementName = "return")]
        public class SascarReturnData
        {
            [XmlElement("cidade")]
            public string City { get; set; }
            
            /// <summary>
            /// Parsed by XmlSerializer in xsd:dateTime form and treated as a local time of the
            /// South American zone.
            /// </summary>
            [XmlElement("dataPosicao")]
            public DateTime GateTime { get; set; }

            /// <summary>
            /// Computed on every read from GateTime; the empty setter discards any assignment and
            /// XmlIgnore keeps it out of serialization.
            /// </summary>
            [XmlIgnore]
            public DateTime GateTimeUTC { get => DateTimeUtil.ToUtc(this.GateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); set {} }

            [XmlElement("dataPacote")]
            public DateTime PositionDateTime { get; set; }

            [XmlIgnore]
            public DateTime PositionDateTimeUTC { get => DateTimeUtil.ToUtc(this.PositionDateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); set { } }

            [XmlElement("direcao")]
            public int Heading { get; set; }

            [XmlElement("gps")]
            public int Gps { get; set; }

            [XmlElement("horimetro")]
            public int Hourmeter { get; set; }

            [XmlElement("ignicao")]
            public int Ignition { get; set; }

            [XmlElement("latitude")]
            public double Latitude { get; set; }

            [XmlElement("longitude")]
            public double Longitude { get; set; }
            
            [XmlElement("nomeMotorista")]
            public string DriverName { get; set; }

            [XmlElement("odometro")]
            public int Odometer { get; set; }

            [XmlElement("placa")]
            public string Plate { get; set; }

            [XmlElement("rpm")]
            public int Rpm { get; set; }

            [XmlElement("rua")]
            public string Street { get; set; }

            [XmlElement("satelite")]
            public int Sattelite { get; set; }

            [XmlElement("tensao")]
            public int Voltage { get; set; }

            [XmlElement("uf")]
            public string State { get; set; }

            [XmlElement("velocidade")]
            public int Speed { get; set; }

            /// <summary>
            /// Parts that are null become empty, so a row with no street, city or state yields ", ,
            /// ".
            /// </summary>
            [XmlIgnore]
            public string Address
            {
                get
                {
                    return $"{this.Street}, {this.City}, {this.State}";
                }
            }

            /// <summary>
            /// The eventosTelemetria wrapper element holds one eventoTelemetria element per list
            /// item.
            /// </summary>
            [XmlArray("eventosTelemetria")]
            [XmlArrayItem("eventoTelemetria")]
            public List<SascarEventTelemetry> Events { get; set; }
        }

        [XmlRoot(ElementName = "return")]
        public class SascarEventReturnData
        {
            /// <summary>
            /// Kept as text and parsed in GateTimeUTC, because the deserializer's DateTime parsing
            /// expects a different format.
            /// </summary>
            [XmlElement("dataPosicao")]
            public string GateTimeString { get; set; } //Cada evento cai com uma data em um formatro diferente do padrão do endpoint de posições

            [XmlIgnore]
            public DateTime GateTimeUTC
            {
                // Parsed on every read with day first, then month, four-digit year and 24-hour
                // time; text in any other shape makes ParseExact throw FormatException, and null
                // makes it throw ArgumentNullException.
                get => DateTimeUtil.ToUtc(DateTime.ParseExact(this.GateTimeString, "dd/MM/yyyy HH:mm:ss", null), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                // The private empty setter discards assignments; the value always comes from
                // GateTimeString.
                private set { }
            }

            [XmlElement("horimetro")]
            public int Hourmeter { get; set; }

            [XmlElement("latitude")]
            public double Latitude { get; set; }

            [XmlElement("longitude")]
            public double Longitude { get; set; }

            [XmlElement("nomeMotorista")]
            public string DriverName { get; set; }

            [XmlElement("odometro")]
            public int Odometer { get; set; }

            [XmlElement("idEvento")]
            public int EventId { get; set; }

            /// <summary>
            /// Duration and MaxSpeedReference are strings here, while SascarEventTelemetry maps the
            /// same element names to int, so these values are taken without integer parsing.
            /// </summary>
            [XmlElement("tempoDuracao")]
            public string Duration { get; set; }

            [XmlElement("valorVioladoFreioAr")]
            public int AirBrakeViolatedValue { get; set; }

            [XmlElement("velocidadeMaximaEvento")]
            public int MaxSpeedViolatedValue { get; set; }

            [XmlElement("velocidadeReferencia")]
            public string MaxSpeedReference { get; set; }
        }

        /// <summary>
        /// Event-operation counterpart of the positions response, matched by the
        /// obterEventoTelemetriaIntegracaoResponse element name.
        /// </summary>
        [XmlRoot(ElementName = "obterEventoTelemetriaIntegracaoResponse", Namespace = "http://webservice.web.integracao.sascar.com.br/")]
        public class SascarEventResponseData
        {
            [XmlElement(ElementName = "return", Namespace = "")]
            public List<SascarEventReturnData> Return { get; set; }
        }

        [XmlRoot(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public class SascarEventBody
        {

            [XmlElement(ElementName = "obterEventoTelemetriaIntegracaoResponse", Namespace = "http://webservice.web.integracao.sascar.com.br/")]
            public SascarEventResponseData ResponseData { get; set; }
        }

        [XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public class SascarEventEnvelope
        {

            [XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
            public SascarEventBody Body { get; set; }
        }
    }
}
