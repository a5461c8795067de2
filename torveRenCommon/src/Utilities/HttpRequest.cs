/*
 * Sends HTTP requests through one HttpClient per instance and returns the response body as text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http.Headers;

namespace _torveRen.Common.Utilities
{
    public class HttpRequest
    {
        private HttpClient _httpClient;
        
        public HttpRequest()
        {
            _httpClient = new HttpClient();
        }
        
        /// <summary>
        /// The bearer token becomes a default header, so every request from this instance carries
        /// it.
        /// </summary>
        public HttpRequest(string auth)
        {
            _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", auth);
        }
        
        public async Task<string> SendHttpClientRequest(HttpMethod method, HttpContent requestContent, string requestUri)
        {
            // The content may be null, for example on a GET request.
            var httpRequestMessage = new HttpRequestMessage(method, requestUri) { Content = requestContent };
                
            var httpResponseMessage = await _httpClient.SendAsync(httpRequestMessage);
                
            // Only 200 returns the body. Any other status returns its name, such as
            // "NotFound", and exceptions propagate to the caller.
            if (!httpResponseMessage.StatusCode.Equals(HttpStatusCode.OK))
                return httpResponseMessage.StatusCode.ToString();
            
            return await httpResponseMessage.Content.ReadAsStringAsync();
        }
    }
}
