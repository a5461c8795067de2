/*
 * Builds and sends card-gateway XML messages for three operations, querying a payment by request
 * number, cancelling one by TID and value, or creating a new payment, and reads the reply into
 * public result properties. Each constructor resets state through Clear, stores its inputs, and
 * appends one complete message to the shared builder. New payments are validated before that, so
 * bad input throws from the constructor. Send then posts the builder's content once and hands the
 * reply to ProcessResponse. Send's outcome is read from TID, Pan, Status, Result, Message and
 * Exception.
 */
using System.Security;
using System.Text;
using System.Xml.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Common.Xml;
using _torveRen.Setup.Configuration.Sections;

namespace _torveRen.Common.Gateway;

public class Cielo
{
    /// <summary>
    /// Used both to write the xmlns of outgoing messages and to look up elements in replies, so
    /// both must agree.
    /// </summary>
    private const string Namespace = "http://ecommerce.cbmp.com.br";
    /// <summary>
    /// Chooses between the test and production endpoint, merchant number and key in every builder
    /// and in Send.
    /// </summary>
    private readonly bool isForTestOnly;
    private string? CardName { get; set; }
    private string? CardNumber { get; set; }
    private string? CardValidity { get; set; }
    private string? CardCode { get; set; }
    private string? RequestNumber { get; set; }
    private string? RequestValue { get; set; }
    private EnumCurrency RequestCurrency { get; set; }
    private DateTime RequestDateTime { get; set; }
    private string? RequestDescription { get; set; }
    private EnumPaymentFlag PaymentFlag { get; set; }
    private EnumPaymentProductType ProductType { get; set; }
    private int PaymentNumberInstalments { get; set; }
    public string? TID { get; set; }
    public string? Pan { get; set; }
    public Exception? Exception { get; set; }
    public string? Message { get; set; }
    public EnumCieloResult Result { get; set; } 
    public EnumCieloStatus Status { get; set; } 
    /// <summary>
    /// Holds exactly one message per instance, because each constructor appends once; calling Send
    /// again resends the same text.
    /// </summary>
    private readonly StringBuilder builder = new();

    /// <summary>
    /// Query constructor; only RequestNumber is set before the query message is built.
    /// </summary>
    public Cielo(string requestNumber, bool isForTest = false)
    {
        Clear();
        RequestNumber = requestNumber.Trim();
        isForTestOnly = isForTest;
        BuildXmlGetPayment();
    }

    /// <summary>
    /// Cancel constructor; TID is assigned after Clear, because Clear nulls it.
    /// </summary>
    public Cielo(string tid, int requestValue, bool isForTest = false)
    {
        Clear();
        RequestValue = requestValue.ToString();
        TID = tid;
        isForTestOnly = isForTest;
        BuildXmlCancelPayment();
    }

    /// <summary>
    /// New-payment constructor; validation runs before building, so an invalid card or order throws
    /// and no message is built.
    /// </summary>
    public Cielo(string cardName, string cardNumber, string cardValidity, string cardCode, string requestNumber,
        int requestValue, EnumCurrency requestCurrency, DateTime requestDateTime, string? requestDescription,
        EnumPaymentFlag paymentFlag, EnumPaymentProductType productType, int paymentNumberInstalments,
        bool isForTest = false)
    {
        Clear();
        CardName = cardName.Trim();
        CardNumber = cardNumber.Trim();
        CardValidity = cardValidity.Trim();
        CardCode = cardCode;
        RequestCurrency = requestCurrency;
        RequestDateTime = requestDateTime;
        RequestDescription = requestDescription?.Trim();
        RequestNumber = requestNumber.Trim();
        RequestValue = requestValue.ToString();
        PaymentFlag = paymentFlag;
        ProductType = productType;
        PaymentNumberInstalments = paymentNumberInstalments;
        isForTestOnly = isForTest;

        ValidateNewPayment();
        BuildXmlNewPayment();
    }

    /// <summary>
    /// Throws ArgumentException on the first rule broken. The order is card number, validity format
    /// and expiry, security code length, request number length, value length, description length,
    /// instalment count, and the CASH rule.
    /// </summary>
    private void ValidateNewPayment()
    {
        if (!Validate.IsCreditCard(CardNumber!))
        {
            throw new ArgumentException("Credit card not valid");
        }

        if (CardValidity!.Length != 6)
        {
            throw new ArgumentException("Credit card validity not valid (aaaamm): " + CardValidity);
        }

        // Validity is six characters, year then month. Non-digits make int.Parse throw
        // FormatException, and a month outside 1..12 makes the DateTime constructor throw, both
        // outside this method's messages.
        var year = int.Parse(CardValidity[..4]);
        var month = int.Parse(CardValidity.Substring(4, 2));
        // A card valid through month M is accepted until the first day of month M+1. For month 12
        // that is the first day of January of the next year, because AddMonths rolls the year.
        if (new DateTime(year, month, 1).AddMonths(1) < DateTimeUtil.UtcNow)
        {
            throw new ArgumentException("Credit card validity has expired: " + CardValidity);
        }

        if (CardCode!.Length is < 3 or > 4)
        {
            throw new ArgumentException("Credit card code not valid (3..4)");
        }

        if (RequestNumber!.Length is < 1 or > 20)
        {
            throw new ArgumentException("Request number not valid (1..20): " + RequestNumber);
        }

        // The value is the integer's decimal text, so this bounds it to at most 12 digits.
        if (RequestValue!.Length is < 1 or > 12)
        {
            throw new ArgumentException("Request value not valid (1..20): " + RequestValue);
        }

        if (RequestDescription?.Length is < 0 or > 1024)
        {
            throw new ArgumentException("Request value not valid (0..1024): " + RequestDescription);
        }

        if (PaymentNumberInstalments < 1)
        {
            throw new ArgumentException("Payment instalments cannot be less then 0: " + PaymentNumberInstalments);
        }

        // The upper bound for instalments comes from configuration, not from this class.
        if (PaymentNumberInstalments > CieloSettings.MaxNumberInstalments)
        {
            throw new ArgumentException("Payment instalments cannot be greater then " +
                                        $"{CieloSettings.MaxNumberInstalments}: {PaymentNumberInstalments}");
        }

        // A CASH product allows only a single instalment.
        if (ProductType == EnumPaymentProductType.CASH && PaymentNumberInstalments > 1)
        {
            throw new ArgumentException(
                "When EnumPaymentProductType is CASH the PaymentNumberInstalments cannot be greater then 1");
        }
    }

    /// <summary>
    /// Query message: the order number plus the merchant number and key.
    /// </summary>
    private void BuildXmlGetPayment()
    {
        builder.Append("mensagem=<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
        builder.Append($"<requisicao-consulta-chsec id=\"{Guid.NewGuid()}\" versao=\"1.2.0\" xmlns=\"{Namespace}\">");
        // SecurityElement.Escape replaces XML-special characters so caller text cannot break the
        // markup.
        builder.Append($"<numero-pedido>{SecurityElement.Escape(RequestNumber)}</numero-pedido>");
        builder.Append("<dados-ec>");
        builder.Append(
            $"<numero>{(!isForTestOnly ? CieloSettings.Number : CieloSettings.NumberTest)}</numero>");
        builder.Append($"<chave>{(!isForTestOnly ? CieloSettings.Key : CieloSettings.KeyTest)}</chave>");

        builder.Append("</dados-ec>");
        builder.Append("</requisicao-consulta-chsec>");
    }

    private void BuildXmlCancelPayment()
    {
        builder.Append("mensagem=<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
        // Cancel message; unlike the other two, it is sent with version attribute 1.2.1.
        builder.Append($"<requisicao-cancelamento id=\"{Guid.NewGuid()}\" versao=\"1.2.1\" xmlns=\"{Namespace}\">");
        builder.Append($"<tid>{SecurityElement.Escape(TID)}</tid>");
        builder.Append("<dados-ec>");
        builder.Append(
            $"<numero>{(!isForTestOnly ? CieloSettings.Number : CieloSettings.NumberTest)}</numero>");
        builder.Append($"<chave>{(!isForTestOnly ? CieloSettings.Key : CieloSettings.KeyTest)}</chave>");

        builder.Append("</dados-ec>");
        builder.Append($"<valor>{RequestValue}</valor>");
        builder.Append("</requisicao-cancelamento>");
    }

    /// <summary>
    /// New-payment message with merchant, cardholder, order and payment sections; the numeric codes
    /// in indicador, autorizar and capturar are sent as written.
    /// </summary>
    private void BuildXmlNewPayment()
    {
        builder.Append("mensagem=<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
        builder.Append($"<requisicao-transacao id=\"{Guid.NewGuid()}\" versao=\"1.2.0\" xmlns=\"{Namespace}\">");

        builder.Append("<dados-ec>");
        builder.Append(
            $"<numero>{(!isForTestOnly ? CieloSettings.Number : CieloSettings.NumberTest)}</numero>");
        builder.Append($"<chave>{(!isForTestOnly ? CieloSettings.Key : CieloSettings.KeyTest)}</chave>");
        builder.Append("</dados-ec>");

        builder.Append("<dados-portador>");
        builder.Append($"<numero>{SecurityElement.Escape(CardNumber)}</numero>");
        builder.Append($"<validade>{SecurityElement.Escape(CardValidity)}</validade>");
        builder.Append("<indicador>1</indicador>");
        builder.Append($"<codigo-seguranca>{SecurityElement.Escape(CardCode)}</codigo-seguranca>");
        builder.Append($"<nome-portador>{SecurityElement.Escape(CardName)}</nome-portador>");
        builder.Append("</dados-portador>");

        builder.Append("<dados-pedido>");
        builder.Append($"<numero>{SecurityElement.Escape(RequestNumber)}</numero>");
        builder.Append($"<valor>{RequestValue}</valor>");
        builder.Append($"<moeda>{RequestCurrency.ToInt()}</moeda>");
        // Sent as local-style text with no offset, for example 14:05:09 written as T14:05:09.
        builder.Append($"<data-hora>{RequestDateTime:yyyy-MM-ddTHH:mm:ss}</data-hora>");
        builder.Append($"<descricao>{SecurityElement.Escape(RequestDescription)}</descricao>");
        builder.Append("<idioma>PT</idioma>");
        builder.Append("</dados-pedido>");

        builder.Append("<forma-pagamento>");
        // The brand is sent as the lower-cased enum member name.
        builder.Append($"<bandeira>{PaymentFlag.ToString().ToLower()}</bandeira>");
        builder.Append($"<produto>{ProductType.ToInt()}</produto>");
        builder.Append($"<parcelas>{PaymentNumberInstalments}</parcelas>");
        builder.Append("</forma-pagamento>");

        builder.Append("<autorizar>3</autorizar>");
        builder.Append("<capturar>true</capturar>");
        builder.Append("</requisicao-transacao>");
    }

    /// <summary>
    /// Posts the prepared message and fills the result properties. Any failure, including transport
    /// errors and a reply that cannot be parsed, is caught and recorded instead of thrown.
    /// </summary>
    public void Send()
    {
        try
        {
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 |
                System.Net.SecurityProtocolType.Tls12;

            var request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create(
                !isForTestOnly ? CieloSettings.Url : CieloSettings.UrlTest)!;
            request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
            request.Method = "POST";
            request.Timeout = 30000;
            // The length is the UTF-8 byte count of the same string encoded below, so it matches
            // the bytes written.
            request.ContentLength = Encoding.UTF8.GetByteCount(builder.ToString());
            request.ContentType = "text/xml";

            var byteArray = Encoding.UTF8.GetBytes(builder.ToString());

            var dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();

            var response = (System.Net.HttpWebResponse) request.GetResponse();

            string result;
            using (var sr = new StreamReader(response.GetResponseStream()))
            {
                result = sr.ReadToEnd();
                sr.Close();
            }

            ProcessResponse(result);
        }
        catch (Exception e)
        {
            // Recording the exception and setting both Result and Status to ERROR is the only
            // failure signal a caller gets.
            Exception = e;
            Result = EnumCieloResult.ERROR;
            Status = EnumCieloStatus.ERROR;
        }
    }

    /// <summary>
    /// Sends the reply to Success or Error according to the root element's local name; any other
    /// root throws, and Send catches that.
    /// </summary>
    private void ProcessResponse(string response)
    {
        var document = XDocument.Parse(response);

        if (document.Root == null)
        {
            throw new Exception("Xml not found");
        }

        var name = document.Root.Name.LocalName;
        if (name == "transacao")
        {
            Success(document);
        }
        else if (name == "erro")
        {
            Error(document);
        }
        else
        {
            throw new Exception("Document node 'transacao' or 'erro' not found: " + name);
        }
    }

    /// <summary>
    /// Reads TID, PAN and the authorization code and message. The code is cast straight to
    /// EnumCieloStatus, and Result is not changed here.
    /// </summary>
    private void Success(XDocument document)
    {
        var tid = document.GetElementValue(XName.Get("tid", Namespace));
        var pan = document.GetElementValue(XName.Get("pan", Namespace));
        var authorization = document.GetElement(XName.Get("autorizacao", Namespace));
        // A missing or non-numeric code throws, and Send records it as an error.
        var status = (EnumCieloStatus) int.Parse(authorization.GetElementValue(XName.Get("codigo", Namespace)));
        var message = authorization.GetElementValue(XName.Get("mensagem", Namespace));

        TID = tid;
        Pan = pan;
        Status = status;
        Message = message;
    }

    /// <summary>
    /// The error code becomes both the Result value and part of the exception message. For code 17
    /// with message X, the exception text is "Code: 17 | X".
    /// </summary>
    private void Error(XDocument document)
    {
        var code = int.Parse(document.GetElementValue(XName.Get("codigo", Namespace)));
        var message = "Code: " + code;
        message += " | " + document.GetElementValue(XName.Get("mensagem", Namespace));

        Result = (EnumCieloResult) code;
        Status = EnumCieloStatus.ERROR;
        Exception = new Exception(message);
    }

    /// <summary>
    /// Resets inputs and outputs to defaults, BRL, VISA, CASH and one instalment, so optional
    /// fields not set by a constructor have known values. Pan, Result and Status are not reset.
    /// </summary>
    private void Clear()
    {
        TID = null;
        Exception = null;
        Message = null;
        CardName = null;
        CardNumber = null;
        CardValidity = null;
        CardCode = null;
        RequestCurrency = EnumCurrency.BRL;
        RequestDateTime = DateTime.MinValue;
        RequestDescription = null;
        RequestNumber = null;
        RequestValue = null;
        PaymentFlag = EnumPaymentFlag.VISA;
        ProductType = EnumPaymentProductType.CASH;
        PaymentNumberInstalments = 1;
    }
}
