/*
 * Wraps a REST API for electronic document signing. Each public method builds a RestRequest and
 * passes it, with a path, to the private Request helper. Request appends the API token and crypt
 * key as query parameters, executes the call and returns the raw body, which the caller
 * deserializes with the same settings every time. Upload returns a DocumentId, and the other
 * methods take a documentId to inspect, download, add signers to or send a document. A call that
 * returns no body yields null.
 */
using System.Globalization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using RestSharp;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Gateway
{
    public class D4Sign
    {
        private const string url = "https://secure.d4sign.com.br/api/v1";
        private readonly string tokenAPI = "YOUR_D4SIGN_TOKEN_API";
        private readonly string cryptKey = "YOUR_D4SIGN_CRYPT_KEY";
        private readonly string defaultSafe = "YOUR_D4SIGN_SAFE_ID";

        /// <summary>
        /// The endpoint answers with a JSON array, so it is read as a list and its first entry is
        /// returned. An empty array gives null.
        /// </summary>
        public D4SignInfo? Info(string documentId)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.Get;
            var documents = JsonConvert.DeserializeObject<List<D4SignInfo>>(Request($"/documents/{documentId}", request), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture,
            });
            if (documents == null) return null;
            return documents.FirstOrDefault();
        }

        public D4SignDownload? Download(string documentId)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.Post;
            // Asks for a zip package. The reply carries a URL and a name, not the file bytes.
            request.AddParameter("type", "zip");
            return JsonConvert.DeserializeObject<D4SignDownload>(Request($"/documents/{documentId}/download", request), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture,
            });
        }

        public D4SignUpload? Upload(string name, byte[] buffer, string contentType)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.Post;
            // Besides the query string that Request adds, the token also goes as a header and as a
            // form field next to the file.
            request.AddHeader("tokenAPI", tokenAPI ?? "");
            // The file goes to the defaultSafe folder, which relies on multipart, the default in
            // Request.
            request.AddFile("file", buffer, name, contentType);
            request.AddParameter("tokenAPI", tokenAPI ?? "");
            return JsonConvert.DeserializeObject<D4SignUpload>(Request($"/documents/{defaultSafe}/upload", request), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture,
            });
        }

        public List<D4SignSignerResponse>? AddSigners(string documentId, List<D4SignSigner> signers)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.Post;
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "application/json");
            // The anonymous wrapper gives {"signers":[...]}, with each signer's fields named by
            // its JsonProperty attributes.
            var body = JsonConvert.SerializeObject(new { signers });
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            // false turns off forced multipart so the JSON is sent as a raw application/json body.
            var result = Request($"/documents/{documentId}/createlist", request, false);
            return JsonConvert.DeserializeObject<D4SignSignerMessage>(result, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture,
            })?.Signers;
        }

        public D4SignSendResponse? Send(string documentId)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.Post;
            // SkipEmail and Workflow keep their default of 0, and only the token is set.
            var body = JsonConvert.SerializeObject(new D4SignSend
            {
                TokenApi = tokenAPI
            });
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            return JsonConvert.DeserializeObject<D4SignSendResponse>(Request($"/documents/{documentId}/sendtosigner", request, false), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "yyyy-MM-dd HH:mm:ss",
                Culture = CultureInfo.InvariantCulture,
            });
        }

        private string Request(string endpoint, RestRequest request, bool alwaysMultipartFormData = true)
        {
            // Creates a new client for each call, with the endpoint appended to the base URL and
            // the credentials in the query string.
            var client = new RestClient($"{url}{endpoint}?tokenAPI={tokenAPI}&cryptKey={cryptKey}");
            // Multipart is the default because Upload needs it for the file. The calls that send a
            // JSON body pass false.
            request.AlwaysMultipartFormData = alwaysMultipartFormData;
            var result = client.Execute(request);
            // Content is returned as is; a failed call that returns no body gives an empty string,
            // and each caller then deserializes that into null.
            return result.Content ?? "";
        }
    }

    public class D4SignInfo
    {
        [JsonProperty("uuidDoc")]
        public string Id { get; set; } = null!;

        [JsonProperty("nameDoc")]
        public string Name { get; set; } = null!;

        [JsonProperty("type")]
        public string Type { get; set; } = null!;

        [JsonProperty("size")]
        public int Size { get; set; }

        /// <summary>
        /// BsonRepresentation stores the enum as an integer in MongoDB. JSON fills it from the
        /// numeric statusId.
        /// </summary>
        [JsonProperty("statusId"), BsonRepresentation(BsonType.Int32)]
        public D4SignDocumentStatus Status { get; set; }

        /// <summary>
        /// Display text built from Status by EnumHelper and left out of JSON.
        /// </summary>
        [JsonIgnore]
        public string StatusName => EnumHelper<D4SignDocumentStatus>.ToString(Status);
    }

    public class D4SignDownload
    {
        [JsonProperty("url")]
        public string Url { get; set; } = null!;

        [JsonProperty("name")]
        public string Name { get; set; } = null!;
    }

    public class D4SignUpload
    {
        [JsonProperty("message")]
        public string Message { get; set; } = null!;

        [JsonProperty("uuid")]
        public string DocumentId { get; set; } = null!;
    }

    public class D4SignSigner
    {
        [JsonProperty("email")]
        public string Email { get; set; } = null!;

        [JsonProperty("act")]
        public int Act { get; set; }

        [JsonProperty("foreign")]
        public int Foreign { get; set; }

        [JsonProperty("after_position")]
        public int AfterPosition { get; set; }

        [JsonProperty("certificadoicpbr")]
        public int CertificadoIcpbr { get; set; }

        [JsonProperty("assinatura_presencial")]
        public int AssinaturaPresencial { get; set; }
    }

    /// <summary>
    /// The createlist reply puts the signer list under "message", so that key is mapped to Signers.
    /// </summary>
    public class D4SignSignerMessage
    {
        [JsonProperty("message")]
        public List<D4SignSignerResponse> Signers { get; set; } = null!;
    }

    public class D4SignSignerResponse
    {
        [JsonProperty("email")]
        public string Email { get; set; } = null!;

        /// <summary>
        /// Each signer's key_signer, as returned by createlist, matched to its email.
        /// </summary>
        [JsonProperty("key_signer")]
        public string KeySigner { get; set; } = null!;
    }

    public class D4SignSend
    {
        [JsonProperty("skip_email")]
        public int SkipEmail { get; set; }

        [JsonProperty("workflow")]
        public int Workflow { get; set; }

        [JsonProperty("tokenAPI")]
        public string TokenApi { get; set; } = null!;
    }

    public class D4SignSendResponse
    {
        [JsonProperty("message")]
        public string Message { get; set; } = null!;
    }
}
