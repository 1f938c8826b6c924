/*
 * Synchronous HTTP helpers over one shared HttpClient. HttpPost serializes an object into a JSON
 * body, and HttpGet flattens an object's properties into a query string. Both hand the message to
 * Send, which adds the headers and returns the body text whatever the status code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace Mibenia.Ralvoria.SDK.Nfx40.Common.Http
{
    /// <summary>
    /// HTTP请求方法：POST发送JSON正文，GET把参数对象的属性拼成查询串；返回响应正文
    /// </summary>
    public static class RequestMethod
    {
        /// <summary>
        /// Created once and shared by every call, so its 60-second timeout applies to all requests.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// POST请求
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="headers">请求头</param>
        /// <param name="para">参数对象，序列化为JSON正文</param>
        /// <returns>响应正文</returns>
        public static string HttpPost(string url, Dictionary<string, string> headers, object para)
        {
            // A null para is sent as the JSON text null.
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(para), Encoding.UTF8, "application/json")
            };
            return Send(request, headers);
        }

        /// <summary>
        /// GET请求
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="headers">请求头</param>
        /// <param name="para">参数对象，属性拼为查询串，集合属性每项一个同名参数</param>
        /// <returns>响应正文</returns>
        public static string HttpGet(string url, Dictionary<string, string> headers, object para = null)
        {
            var query = new List<string>();
            if (para != null)
            {
                foreach (var prop in JObject.FromObject(para).Properties())
                {
                    // Arrays become one pair per item: new { ids = new[] { 1, 2 } } gives
                    // ids=1&ids=2. A null value gives name= with nothing after it.
                    var values = prop.Value is JArray array ? (IEnumerable<JToken>)array : new[] { prop.Value };
                    foreach (var value in values)
                        query.Add(Uri.EscapeDataString(prop.Name) + "=" + Uri.EscapeDataString(value.ToString()));
                }
            }
            // A URL that already has a query string is extended with & rather than given a second
            // ?.
            if (query.Count > 0)
                url += (url.Contains("?") ? "&" : "?") + string.Join("&", query);
            return Send(new HttpRequestMessage(HttpMethod.Get, url), headers);
        }

        private static string Send(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            if (headers != null)
            {
                // Headers go on the request message, not the shared client, so they don't carry
                // over between calls. Content headers such as Content-Type are rejected here and
                // silently skipped.
                foreach (var header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            using (request)
            using (var response = client.SendAsync(request).GetAwaiter().GetResult())
            {
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }
    }
}
