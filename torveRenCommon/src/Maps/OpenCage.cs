/*
 * Geocodes through the OpenCage API, either from a coordinate pair or from a free-text address,
 * and turns the JSON reply into a GeocoderResponse. Each public Get builds the base URL with a
 * randomly chosen API key, appends optional query flags through AddCommonOptionalParameters, then
 * passes the URL to GetResponse. GetResponse catches exceptions from the request and from parsing,
 * and reports them as a GeocoderResponse whose Status carries a code and a message. All calls
 * share the static key list, Random instance and number format.
 */
using _torveRen.Common.Data.General;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace _torveRen.Common.Maps
{
    public static class OpenCage
    {
        /// <summary>
        /// The three placeholders are, in order, the URL-encoded query, the API key and the
        /// URL-encoded language; optional parameters are appended after it.
        /// </summary>
        private const string baseUrl = "https://api.opencagedata.com/geocode/v1/json?q={0}&key={1}&language={2}";

        /// <summary>
        /// The GetReverseGeocodeUrl overloads pick one entry at random for each request using
        /// keys.Count, so entries can be added or removed without other changes.
        /// </summary>
        private static readonly List<string> keys = new List<string>
        {
            "YOUR_OPENCAGE_API_KEY_1",
            "YOUR_OPENCAGE_API_KEY_2",
            "YOUR_OPENCAGE_API_KEY_3",
            "YOUR_OPENCAGE_API_KEY_4",
            "YOUR_OPENCAGE_API_KEY_5",
            "YOUR_OPENCAGE_API_KEY_6"
        };
        private static readonly Random random = new Random();
        /// <summary>
        /// A custom format with up to 339 fractional digits and no exponent specifier never
        /// switches to scientific notation, so 1E-05 is written as 0.00001.
        /// </summary>
        private static readonly string doubleFormat = "0." + new string('#', 339);

        /// <summary>
        /// Reverse geocoding by coordinates; the defaults ask for up to 10 results, without
        /// annotations but with road info.
        /// </summary>
        public static async Task<GeocoderResponse> Get(double latitude, double longitude, string language = "en",
            bool abbrv = false,
            int limit = 10,
            int minConfidence = 0,
            bool noAnnotations = true,
            bool noDedupe = false,
            bool noRecord = false,
            bool addRequest = false,
            bool roadinfo = true)
        {
            var url = GetReverseGeocodeUrl(latitude, longitude, language);
            AddCommonOptionalParameters(ref url, limit, minConfidence, noAnnotations, noDedupe, noRecord, abbrv, addRequest, roadinfo);
            return await GetResponse(url);
        }

        /// <summary>
        /// Forward geocoding by free text; the address is URL-encoded, and the same defaults as the
        /// coordinate overload apply.
        /// </summary>
        public static async Task<GeocoderResponse> Get(string address, string language = "en",
            bool abbrv = false,
            int limit = 10,
            int minConfidence = 0,
            bool noAnnotations = true,
            bool noDedupe = false,
            bool noRecord = false,
            bool addRequest = false,
            bool roadinfo = true)
        {
            var url = GetReverseGeocodeUrl(address, language);
            AddCommonOptionalParameters(ref url, limit, minConfidence, noAnnotations, noDedupe, noRecord, abbrv, addRequest, roadinfo);
            return await GetResponse(url);
        }

        private static string GetReverseGeocodeUrl(double latitude, double longitude, string language)
        {
            var index = random.Next(0, keys.Count);
            var apiKey = keys[index];
            // The coordinates are joined by %2C, the URL-encoded comma, and formatted with the
            // invariant culture so that a locale using a decimal comma cannot corrupt the query.
            return string.Format(baseUrl, ToNonScientificString(latitude) + "%2C" + ToNonScientificString(longitude), apiKey, WebUtility.UrlEncode(language));
        }

        private static string GetReverseGeocodeUrl(string address, string language)
        {
            var index = random.Next(0, keys.Count);
            var apiKey = keys[index];
            return string.Format(baseUrl, WebUtility.UrlEncode(address), apiKey, WebUtility.UrlEncode(language));
        }

        /// <summary>
        /// Flags are appended only when set, so false flags and a zero or negative limit or
        /// minConfidence are left out; with Get's defaults this adds
        /// &amp;limit=10&amp;no_annotations=1&amp;roadinfo=1.
        /// </summary>
        private static void AddCommonOptionalParameters(ref string url, int limit, int minConfidence, bool noAnnotations, bool noDedupe, 
            bool noRecord, bool abbrv, bool addRequest, bool roadinfo)
        {
            if (limit > 0)
                url += "&limit=" + limit;
            if (minConfidence > 0)
                url += "&min_confidence=" + minConfidence;
            if (noAnnotations)
                url += "&no_annotations=1";
            if (noDedupe)
                url += "&no_dedupe=1";
            if (noRecord)
                url += "&no_record=1";
            if (abbrv)
                url += "&abbrv=1";
            if (addRequest)
                url += "&add_request=1";
            if (roadinfo)
                url += "&roadinfo=1";
        }

        private static string ToNonScientificString(double d)
        {
            // Falls back to "0.0" if formatting yields an empty string.
            return d.ToString(doubleFormat, CultureInfo.InvariantCulture) is { Length: > 0 } s ? s : "0.0";
        }

        /// <summary>
        /// When an HTTP response exists, its body is parsed, and for 400, 402, 403 and 429
        /// Status.Message is replaced by fixed text, while 401 and other codes keep the parsed
        /// message; without a response, Code holds the WebExceptionStatus value.
        /// </summary>
        private static GeocoderResponse ProcessExceptionGeocoderResponse(WebException webex)
        {
            if (webex.Response is HttpWebResponse response)
            {
                var resultString = new StreamReader(webex.Response.GetResponseStream()).ReadToEnd();
                try
                {
                    var toReturn = JsonConvert.DeserializeObject<GeocoderResponse>(resultString);
                    switch ((int)response.StatusCode)
                    {
                        case 400:
                            toReturn.Status.Message = "Invalid request (bad request; a required parameter is missing; invalid coordinates))";
                            break;
                        case 401:
                            break;
                        case 402:
                            toReturn.Status.Message = "Valid request but quota exceeded (payment required)";
                            break;
                        case 403:
                            toReturn.Status.Message = "Invalid or missing api key (forbidden)";
                            break;
                        case 429:
                            toReturn.Status.Message = "Too many requests (too quickly, rate limiting)";
                            break;
                    }
                    return toReturn;
                }
                catch (Exception ex)
                {
                    // Reached when deserialization throws, or when the parsed object or its Status
                    // is null for one of the rewritten codes; the HTTP status code is kept
                    // together with the exception message.
                    return new GeocoderResponse()
                    {
                        Status = new RequestStatus()
                        {
                            Code = (int)response.StatusCode,
                            Message = ex.Message
                        }
                    };
                }
            }
            else
                return new GeocoderResponse()
                {
                    Status = new RequestStatus()
                    {
                        Code = (int)webex.Status,
                        Message = webex.Message
                    }
                };
        }

        private static async Task<GeocoderResponse> GetResponse(string url)
        {
            // A new HttpClient is created and disposed for each request.
            using var client = new HttpClient();
            try
            {
                HttpResponseMessage response = await client.GetAsync(new Uri(url));
                HttpContent content = response.Content;

                string resultString = await content.ReadAsStringAsync();
                
                // The body is parsed whatever the HTTP status code; parse failures fall through to
                // the generic catch below.
                return JsonConvert.DeserializeObject<GeocoderResponse>(resultString, new JsonSerializerSettings()
                {
                    Culture = CultureInfo.InvariantCulture
                });
            }
            catch (WebException webex)
            {
                return ProcessExceptionGeocoderResponse(webex);
            }
            catch (Exception ex)
            {
                // Any other failure, such as an invalid URL, a network error or bad JSON, is
                // reported with Code 0 and the exception message.
                return new GeocoderResponse()
                {
                    Status = new RequestStatus()
                    {
                        Code = 0,
                        Message = ex.Message
                    }
                };
            }
        }
    }
}
