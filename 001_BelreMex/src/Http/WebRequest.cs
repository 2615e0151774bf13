/*
 * Builds API and CDN URLs and sends GET and POST requests through one shared HttpClient. Every
 * request runs through SendAsync, which adds the device's user agent and a no-cache header,
 * applies its own timeout and turns any failure into a marker string instead of an exception.
 * Callers check the result with CheckResponse or a JSON parse. A 404 gets its own marker,
 * RESPONSE_404.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BelreMex.Common;

namespace BelreMex.Http
{
    /// <summary>
    /// サーバーとの通信。失敗しても例外は出さず、応答の代わりに目印の文字列を返す
    /// </summary>
    public class WebRequest
    {
        /// <summary>通信に失敗した</summary>
        public const string RESPONSE_ERROR = "RESPONSE_ERROR";
        /// <summary>サーバーに無かった</summary>
        public const string RESPONSE_404 = "RESPONSE_404";

        /// <summary>
        /// One client is shared by every request and decompresses gzip and deflate. Its infinite
        /// timeout leaves the limit to the token created for each call in SendAsync.
        /// </summary>
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        /// <summary>APIのURL</summary>
        public string GetUrl(string path, Dictionary<string, string> query = null)
        {
            // Appends path to Constants.ApiUrl, then adds any query.
            return AddQuery(Constants.ApiUrl + path, query);
        }

        /// <summary>CDNのURL</summary>
        public string GetCDNUrl(string path)
        {
            return Constants.CdnUrl + path;
        }

        public Task<string> GetAsync(string url, Dictionary<string, string> query = null, int timeoutSeconds = 10)
        {
            // With no timeout given, the limit is 10 seconds.
            return SendAsync(new HttpRequestMessage(HttpMethod.Get, AddQuery(url, query)), timeoutSeconds);
        }

        public Task<string> PostJsonAsync(string url, string json, int timeoutSeconds)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") }, timeoutSeconds);
        }

        public Task<string> PostStringContentAsync(string url, string body, int timeoutSeconds)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8) }, timeoutSeconds);
        }

        /// <summary>
        /// 応答が通信失敗の目印でないか
        /// </summary>
        public bool CheckResponse(string response)
        {
            // Only an empty response or RESPONSE_ERROR fails this check, so RESPONSE_404 passes as
            // a response.
            return !string.IsNullOrEmpty(response) && response != RESPONSE_ERROR;
        }

        async Task<string> SendAsync(HttpRequestMessage request, int timeoutSeconds)
        {
            try
            {
                // App.MyDevice is null until the App constructor has set it, so the header is then
                // left out.
                if (!string.IsNullOrEmpty(App.MyDevice?.UserAgent))
                {
                    request.Headers.TryAddWithoutValidation("User-Agent", App.MyDevice.UserAgent);
                }
                // no-cache asks caches along the way to revalidate instead of serving a stored
                // copy.
                request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
                // For example, timeoutSeconds = 5 cancels after 5 seconds; the cancellation
                // throws, and the catch below turns it into RESPONSE_ERROR.
                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                using (var response = await Client.SendAsync(request, cts.Token))
                {
                    // 404 is checked before the success test, so it gets its own marker instead of
                    // RESPONSE_ERROR.
                    if (response.StatusCode == HttpStatusCode.NotFound) return RESPONSE_404;
                    if (!response.IsSuccessStatusCode) return RESPONSE_ERROR;
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
                // Any exception becomes RESPONSE_ERROR, including a timeout, a DNS failure or a
                // read error.
                return RESPONSE_ERROR;
            }
        }

        static string AddQuery(string url, Dictionary<string, string> query)
        {
            if (query == null || query.Count == 0) return url;
            // Keys and values are URL-encoded, so "a b" is sent as "a+b".
            var pairs = query.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value));
            // Uses & when the URL already has a query, and ? otherwise.
            return url + (url.Contains("?") ? "&" : "?") + string.Join("&", pairs);
        }
    }
}
