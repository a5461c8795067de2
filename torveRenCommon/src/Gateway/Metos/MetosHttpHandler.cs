using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace _torveRen.Common.Gateway.Metos
{
    /// <summary>
    /// Signs each request to the station web API with the account's HMAC key pair: a Date header
    /// and "Authorization: hmac {public}:{signature}", where the signature is the hex HMAC-SHA256,
    /// keyed by the private key, of method + path + date + public key.
    /// </summary>
    public class MetosHttpHandler : DelegatingHandler
    {
        public string PublicKey { get; set; }

        public string PrivateKey { get; set; }

        public Uri ApiUri { get; } = new Uri("https://api.fieldclimate.com/v2/");

        public MetosHttpHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var date = DateTimeOffset.UtcNow.ToString("r");
            var content = request.Method.Method + request.RequestUri.AbsolutePath + date + PublicKey;

            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(PrivateKey));
            var signature = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(content))).ToLowerInvariant();

            request.Headers.Remove("Date");
            request.Headers.TryAddWithoutValidation("Date", date);
            request.Headers.Authorization = new AuthenticationHeaderValue("hmac", $"{PublicKey}:{signature}");

            return base.SendAsync(request, cancellationToken);
        }
    }
}
