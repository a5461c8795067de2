/*
 * Calls a remote vehicle-records HTTP API that needs a bearer token. The constructor gets that
 * token by posting the client credentials plus a time-stamped, hashed and scrambled copy of them,
 * and every later query sends it. Each lookup builds a URL and passes it to the shared Request
 * helper. Request returns the raw response body as text and records transport failures in the
 * Exception property instead of throwing. GetVehicleData and the four-argument GetVehicleDebits
 * wrap the parsed body in Response<T>, while the plate-only GetVehicleDebits returns the parsed
 * object directly. The nested classes map the JSON bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using RestSharp;
using static _torveRen.Common.Gateway.FipeApi;

namespace _torveRen.Common.Gateway
{
    /// <summary>
    /// A new instance authenticates at once, so constructing one makes a network round trip before
    /// any lookup can run.
    /// </summary>
    public class DebitoDireto
    {
        private const string url = "https://api.debitodireto.co/";
        /// <summary>
        /// Set only by AuthorizeClient and sent as the Bearer value on every non-auth request; it
        /// is null when the auth body has no accessToken.
        /// </summary>
        private string token;
        /// <summary>
        /// Cleared at the start of each Request, so it reflects only the most recent call;
        /// deserialization errors in the lookup methods are never stored here.
        /// </summary>
        public Exception Exception { get; set; }

        #region "V3"
        /// <summary>
        /// Sent both as a plain field and inside the encoded clientHash during authorization.
        /// </summary>
        private string clientId = "YOUR_CLIENT_ID";
        private string clientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Transport failures during authentication are caught inside Request, so construction
        /// reports them through Exception rather than by throwing them.
        /// </summary>
        public DebitoDireto()
        {

            // Authenticate
            AuthorizeClient();
        }

        /// <summary>
        /// The plate is appended to the v3 query string as given. If the body does not deserialize
        /// as VehicleData, it is parsed again as ApiErrorResponse, and that second parse is outside
        /// the try.
        /// </summary>
        public Response<VehicleData> GetVehicleData(string plate)
        {
            // Request Vehicle Data
            string json = Request(url + "v3/vehicles?licensePlate=" + plate, Method.Get);

            // Only deserialization is guarded here. A JSON object that lacks the expected fields
            // still parses and yields a VehicleData with null members rather than reaching the
            // error branch.
            try
            {
                // Deserialize Vehicle Data
                return new Response<VehicleData>() { Data = JsonConvert.DeserializeObject<VehicleData>(json) };
            }
            catch (Exception) { return new Response<VehicleData>() { Error = JsonConvert.DeserializeObject<ApiErrorResponse>(json) }; }
        }

        /// <summary>
        /// All four arguments go into the v1 query string as given, and renavam is sent under the
        /// name registryId.
        /// </summary>
        public Response<List<Debit>> GetVehicleDebits(string plate, string debitTypeGuid, string documentNumber, string renavam)
        {
            // Request Vehicle Data
            string json = Request($"{url}v1/debits/sync?debitTypeGuid={debitTypeGuid}&documentNumber={documentNumber}&registryId={renavam}&licensePlate={plate}", Method.Get);

            // Expects a JSON array. An object body, such as an error payload, makes the list
            // deserialization throw and is then read as ApiErrorResponse in the catch.
            try
            {
                // Deserialize Vehicle Data
                return new Response<List<Debit>>() { Data = JsonConvert.DeserializeObject<List<Debit>>(json) };
            }
            catch (Exception) { return new Response<List<Debit>>() { Error = JsonConvert.DeserializeObject<ApiErrorResponse>(json) }; }
        }

        #endregion

        #region "V1"
        /// <summary>
        /// Unlike the four-argument overload, this one has no Response wrapper and no error
        /// fallback. A body that cannot deserialize as VehicleDebits throws straight to the caller.
        /// </summary>
        public VehicleDebits GetVehicleDebits(string plate)
        {
            // Request Vehicle Data
            string json = Request("https://api.debitodireto.co/v2/debits/sync?licensePlate=" + plate, Method.Get);

            // Deserialize Vehicle Data
            return JsonConvert.DeserializeObject<VehicleDebits>(json);
        }
        #endregion

        #region "Generic"
        /// <summary>
        /// Can be called again to replace the token. It posts the credentials to the auth endpoint
        /// and stores accessToken; nothing in this class reads expiresIn to renew the token.
        /// </summary>
        public void AuthorizeClient()
        {
            // Computed on each call because it embeds the current Unix time in seconds, so calls
            // made in different seconds send different hashes.
            var encryptedCredentials = EncryptCredentials();
            var body = new Dictionary<string, string>()
            {
                { "clientId", clientId },
                { "clientSecret", clientSecret },
                { "clientHash", encryptedCredentials }
            };

            // isAuthRequest stops Request from adding the Bearer header, which at this point would
            // carry a token that is not yet set.
            var result = JsonConvert.DeserializeObject<AuthData>(Request(url + "v1/auth", Method.Post, body, isAuthRequest: true));
            // The null-conditional keeps a body that deserializes to null from throwing; in that
            // case the token simply becomes null.
            this.token = result?.Token;
        }

        /// <summary>
        /// Makes one synchronous HTTP call and returns the response body. A failed body write
        /// returns an empty string at once. A failed GetResponse returns json still empty.
        /// HttpWebRequest raises WebException for non-2xx statuses, so error-status bodies are not
        /// returned and only Exception records the failure.
        /// </summary>
        private string Request(string endpoint, Method method, Dictionary<string, string> body = null, bool isAuthRequest = false)
        {
            // Create Web Request
            Exception = null;
            // A fresh request object is created per call because HttpWebRequest instances cannot
            // be reused after their response is read.
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(endpoint);

            request.ContentType = "application/json";
            // Method is the RestSharp enum, so upper-casing its name turns Get into GET and Post
            // into POST.
            request.Method = method.ToString().ToUpper();
            // Both limits are in milliseconds: 300000 ms is five minutes for obtaining the
            // response and for each stream read or write.
            request.Timeout = 300000;
            request.ReadWriteTimeout = 300000;

            // Every lookup depends on the token that AuthorizeClient stored earlier.
            if (!isAuthRequest)
            {
                // Add Bearer Token
                request.Headers.Add("Authorization", "Bearer " + this.token);
            }

            // Update Request Content
            if (body != null)
            {
                // Serializes the dictionary as one flat JSON object of string pairs. ContentLength
                // must be the UTF-8 byte count, not the character count, because non-ASCII
                // characters take several bytes.
                var jsonRequest = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                request.ContentLength = jsonRequest.Length;

                // Write JSON
                try
                {
                    // The request stream is disposed before GetResponse so the body is complete
                    // when the response is requested.
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(jsonRequest, 0, jsonRequest.Length);
                    }
                }
                catch (Exception ex)
                {
                    // Returning here skips GetResponse entirely, so no request is completed.
                    this.Exception = ex;
                    return string.Empty;
                }
            }

            // Get Request Result
            var json = string.Empty;
            try
            {
                using (var result = request.GetResponse() as HttpWebResponse)
                {
                    // StreamReader decodes the body as UTF-8 unless a byte-order mark says
                    // otherwise.
                    using (var reader = new System.IO.StreamReader(result.GetResponseStream()))
                    {
                        json = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches WebException for HTTP error statuses and timeouts as well as other
                // failures; json stays empty and is returned.
                this.Exception = ex;
            }

            return json;
        }

        /// <summary>
        /// Produces Rot13(Base64(id|secret|unixSeconds|sha1hex(id|secret))). For example, id a and
        /// secret b at time t give the plain text a|b|t|sha1hex("a|b") before encoding. It depends
        /// on the current clock, so the value changes every second.
        /// </summary>
        private string EncryptCredentials()
        {
            // Cria o hash SHA-1 do clientId|clientSecret
            string sha1Hash = ComputeSHA1($"{clientId}|{clientSecret}");
            // Pega o Unix Timestamp atual
            long unixTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Concatena os dados
            string concatenated = $"{clientId}|{clientSecret}|{unixTimestamp}|{sha1Hash}";
            // Codifica em Base64
            string base64Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(concatenated));
            // Aplica o ROT13
            return Rot13(base64Encoded);
        }

        /// <summary>
        /// Returns the 20-byte SHA-1 digest of the UTF-8 input as 40 lowercase hex characters, two
        /// per byte through the x2 format; for example, byte 0x0A becomes "0a".
        /// </summary>
        private static string ComputeSHA1(string input)
        {
            using (System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create())
            {
                byte[] hashBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder hashBuilder = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    hashBuilder.Append(b.ToString("x2"));
                }
                return hashBuilder.ToString();
            }
        }

        /// <summary>
        /// Rotates each letter 13 places within its own case and copies every other character, so
        /// Base64 digits and the characters +, / and = pass through. For example, 'A' gives
        /// (65+13-65)%26+65 = 'N', and 'z' gives (122+13-97)%26+97 = 109 = 'm'. The input here is
        /// Base64, so only ASCII letters reach the formula.
        /// </summary>
        private static string Rot13(string str)
        {
            StringBuilder result = new StringBuilder();

            foreach (char c in str)
            {
                if (char.IsLetter(c))
                {
                    char offset = char.IsUpper(c) ? 'A' : 'a';
                    result.Append((char)((c + 13 - offset) % 26 + offset));
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// The V3 methods fill at most one of the two fields: Data when the body deserializes as T,
        /// and Error when that attempt throws.
        /// </summary>
        public class Response<T>
        {
            public T Data;
            public ApiErrorResponse Error;
        }

        #region JSON classes

        /// <summary>
        /// Only Token is read, by AuthorizeClient; expiresIn is kept as text.
        /// </summary>
        public class AuthData
        {
            [JsonProperty("accessToken")]
            public string Token { get; set; }
            [JsonProperty("expiresIn")]
            public string ExpiresIn { get; set; }
            [JsonProperty("tokenType")]
            public string TokenType { get; set; }
        }

        public class ClientContact
        {
            [JsonProperty("phones")]
            public List<string> Phones { get; set; }
            [JsonProperty("emails")]
            public List<string> Emails { get; set; }
        }

        public class ClientAddress
        {
            [JsonProperty("street")]
            public string Street { get; set; }
            [JsonProperty("number")]
            public string Number { get; set; }
            [JsonProperty("neighborhood")]
            public string Neighborhood { get; set; }
            [JsonProperty("zipcode")]
            public string Zipcode { get; set; }
            [JsonProperty("city")]
            public string City { get; set; }
        }

        public class ClientActivity
        {
            [JsonProperty("code")]
            public string Code { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
        }

        public class ClientPartner
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("document")]
            public string Document { get; set; }
            [JsonProperty("type")]
            public string Type { get; set; }
        }

        /// <summary>
        /// Nested under client in both vehicle responses. BirthDate must hold a value Newtonsoft
        /// can read as a date, or deserialization of the whole enclosing object fails.
        /// </summary>
        public class ClientDetails
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("motherName")]
            public string MotherName { get; set; }
            [JsonProperty("fatherName")]
            public string FatherName { get; set; }
            [JsonProperty("situation")]
            public string Situation { get; set; }
            [JsonProperty("size")]
            public string Size { get; set; }
            [JsonProperty("opening")]
            public string Opening { get; set; }
            [JsonProperty("legalNatureCode")]
            public string LegalNatureCode { get; set; }
            [JsonProperty("legalNatureDescription")]
            public string LegalNatureDescription { get; set; }
            [JsonProperty("shareCapital")]
            public string ShareCapital { get; set; }
            [JsonProperty("legalName")]
            public string LegalName { get; set; }
            [JsonProperty("documentNumber")]
            public string DocumentNumber { get; set; }
            [JsonProperty("birthDate")]
            public DateTime? BirthDate { get; set; }
            [JsonProperty("birthDateStr")]
            public string BirthDateStr { get; set; }
            [JsonProperty("contacts")]
            public ClientContact Contacts { get; set; }
            [JsonProperty("addresses")]
            public List<ClientAddress> Addresses { get; set; }
            [JsonProperty("activities")]
            public List<ClientActivity> Activities { get; set; }
            [JsonProperty("partners")]
            public List<ClientPartner> Partners { get; set; }
        }

        /// <summary>
        /// Result of GetVehicleData. Two members are mapped with a capitalised JSON name, and
        /// Newtonsoft falls back to case-insensitive matching, so either casing in the body fills
        /// them.
        /// </summary>
        public class VehicleData
        {
            [JsonProperty("debitTypeGuid")]
            public string DebitTypeGuid { get; set; }
            [JsonProperty("licensePlate")]
            public string LicensePlate { get; set; }
            [JsonProperty("preMercosurLicensePlate")]
            public string PreMercosurLicensePlate { get; set; }
            [JsonProperty("chassis")]
            public string Chassis { get; set; }
            [JsonProperty("engineNumber")]
            public string EngineNumber { get; set; }
            [JsonProperty("licensePlateState")]
            public string LicensePlateState { get; set; }
            [JsonProperty("licensePlateCity")]
            public string LicensePlateCity { get; set; }
            [JsonProperty("renavam")]
            public string Renavam { get; set; }
            [JsonProperty("InvoicedDocumentType")]
            public string InvoicedDocumentType { get; set; }
            [JsonProperty("InvoicedIdentificationNumber")]
            public string InvoicedIdentificationNumber { get; set; }
            [JsonProperty("invoiceState")]
            public string InvoiceState { get; set; }
            [JsonProperty("manufactureYear")]
            public int? ManufactureYear { get; set; }
            [JsonProperty("modelYear")]
            public int? ModelYear { get; set; }
            [JsonProperty("brandModel")]
            public string BrandModel { get; set; }
            [JsonProperty("brandModelCode")]
            public int? BrandModelCode { get; set; }
            [JsonProperty("vehicleGroup")]
            public string VehicleGroup { get; set; }
            [JsonProperty("vehicleType")]
            public string VehicleType { get; set; }
            [JsonProperty("kind")]
            public string Kind { get; set; }
            [JsonProperty("color")]
            public string Color { get; set; }
            [JsonProperty("fuel")]
            public string Fuel { get; set; }
            [JsonProperty("category")]
            public string Category { get; set; }
            [JsonProperty("capacity")]
            public int? Capacity { get; set; }
            [JsonProperty("proprietaryName")]
            public string ProprietaryName { get; set; }
            [JsonProperty("proprietaryDocumentNumber")]
            public string ProprietaryDocumentNumber { get; set; }
            [JsonProperty("proprietaryDocumentType")]
            public string ProprietaryDocumentType { get; set; }
            [JsonProperty("robberyOrTheftQuantity")]
            public string RobberyOrTheftQuantity { get; set; }
            [JsonProperty("administrativeRestrictionsQuantity")]
            public int? AdministrativeRestrictionsQuantity { get; set; }
            [JsonProperty("client")]
            public ClientDetails Client { get; set; }
        }

        /// <summary>
        /// Result of the plate-only GetVehicleDebits. Unlike VehicleData, it carries Restrictions,
        /// Status and the Debits list. It also types BrandModelCode and
        /// AdministrativeRestrictionsQuantity as strings, so numeric JSON values for them are read
        /// as text.
        /// </summary>
        public class VehicleDebits
        {
            [JsonProperty("debitTypeGuid")]
            public string DebitTypeGuid { get; set; }
            [JsonProperty("licensePlate")]
            public string LicensePlate { get; set; }
            [JsonProperty("preMercosurLicensePlate")]
            public string PreMercosurLicensePlate { get; set; }
            [JsonProperty("chassis")]
            public string Chassis { get; set; }
            [JsonProperty("engineNumber")]
            public string EngineNumber { get; set; }
            [JsonProperty("licensePlateState")]
            public string LicensePlateState { get; set; }
            [JsonProperty("licensePlateCity")]
            public string LicensePlateCity { get; set; }
            [JsonProperty("renavam")]
            public string Renavam { get; set; }
            [JsonProperty("invoicedDocumentType")]
            public string InvoicedDocumentType { get; set; }
            [JsonProperty("invoicedIdentificationNumber")]
            public string InvoicedIdentificationNumber { get; set; }
            [JsonProperty("invoiceState")]
            public string InvoiceState { get; set; }
            [JsonProperty("manufactureYear")]
            public int? ManufactureYear { get; set; }
            [JsonProperty("modelYear")]
            public int? ModelYear { get; set; }
            [JsonProperty("restrictions")]
            public VehicleRestrictions Restrictions { get; set; }
            [JsonProperty("status")]
            public string Status { get; set; }
            [JsonProperty("brandModel")]
            public string BrandModel { get; set; }
            [JsonProperty("brandModelCode")]
            public string BrandModelCode { get; set; }
            [JsonProperty("vehicleGroup")]
            public string VehicleGroup { get; set; }
            [JsonProperty("vehicleType")]
            public string VehicleType { get; set; }
            [JsonProperty("kind")]
            public string Kind { get; set; }
            [JsonProperty("color")]
            public string Color { get; set; }
            [JsonProperty("fuel")]
            public string Fuel { get; set; }
            [JsonProperty("category")]
            public string Category { get; set; }
            [JsonProperty("capacity")]
            public int? Capacity { get; set; }
            [JsonProperty("proprietaryName")]
            public string ProprietaryName { get; set; }
            [JsonProperty("proprietaryDocumentNumber")]
            public string ProprietaryDocumentNumber { get; set; }
            [JsonProperty("proprietaryDocumentType")]
            public string ProprietaryDocumentType { get; set; }
            [JsonProperty("robberyOrTheftQuantity")]
            public string RobberyOrTheftQuantity { get; set; }
            [JsonProperty("administrativeRestrictionsQuantity")]
            public string AdministrativeRestrictionsQuantity { get; set; }
            [JsonProperty("client")]
            public ClientDetails Client { get; set; }
            [JsonProperty("debits")]
            public List<Debit> Debits { get; set; }
        }

        /// <summary>
        /// Nullable flags keep an absent field as null, which is distinct from an explicit false.
        /// </summary>
        public class VehicleRestrictions
        {
            [JsonProperty("renainfRestrictionIndicator")]
            public bool? RenainfRestrictionIndicator { get; set; }
            [JsonProperty("renajudRestrictionIndicator")]
            public bool? RenajudRestrictionIndicator { get; set; }
            [JsonProperty("rfbRestrictionIndicator")]
            public bool? RfbRestrictionIndicator { get; set; }
            [JsonProperty("robberyOrTheft")]
            public bool? RobberyOrTheft { get; set; }
            [JsonProperty("occurrence")]
            public string Occurrence { get; set; }
        }

        /// <summary>
        /// The amounts are nullable whole numbers, and the due dates are kept as the text received,
        /// without date parsing.
        /// </summary>
        public class Debit
        {
            [JsonProperty("digitableLine")]
            public string DigitableLine { get; set; }
            [JsonProperty("total")]
            public int? Total { get; set; }
            [JsonProperty("subtotal")]
            public int? Subtotal { get; set; }
            [JsonProperty("fees")]
            public int? Fees { get; set; }
            [JsonProperty("fine")]
            public int? Fine { get; set; }
            [JsonProperty("dueDate")]
            public string DueDate { get; set; }
            [JsonProperty("identifier")]
            public string Identifier { get; set; }
            [JsonProperty("originalDueDate")]
            public string OriginalDueDate { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("unavailableReason")]
            public string UnavailableReason { get; set; }
            [JsonProperty("paymentGuid")]
            public string PaymentGuid { get; set; }
            [JsonProperty("paymentStatus")]
            public string PaymentStatus { get; set; }
            [JsonProperty("quota")]
            public string Quota { get; set; }
            [JsonProperty("type")]
            public int? Type { get; set; }
            [JsonProperty("trafficViolation")]
            public TrafficViolation TrafficViolation { get; set; }
            [JsonProperty("extraData")]
            public List<ExtraData> ExtraData { get; set; }
        }

        public class TrafficViolation
        {
            [JsonProperty("code")]
            public int? Code { get; set; }
            [JsonProperty("article")]
            public string Article { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("points")]
            public int? Points { get; set; }
            [JsonProperty("severity")]
            public string Severity { get; set; }
            [JsonProperty("responsible")]
            public string Responsible { get; set; }
            [JsonProperty("value")]
            public int? Value { get; set; }
        }

        /// <summary>
        /// A generic grouped entry holding a key and up to three text values.
        /// </summary>
        public class ExtraData
        {
            [JsonProperty("group")]
            public string Group { get; set; }
            [JsonProperty("key")]
            public string Key { get; set; }
            [JsonProperty("value1")]
            public string Value1 { get; set; }
            [JsonProperty("value2")]
            public string Value2 { get; set; }
            [JsonProperty("value3")]
            public string Value3 { get; set; }
        }

        /// <summary>
        /// Has no JsonProperty attributes, so its members bind by name case-insensitively; for
        /// example, statusCode fills StatusCode.
        /// </summary>
        public class ApiErrorResponse
        {
            public int? StatusCode { get; set; }
            public int? MessageCode { get; set; }
            public string Message { get; set; }
        }
        #endregion
        #endregion
    }
}
