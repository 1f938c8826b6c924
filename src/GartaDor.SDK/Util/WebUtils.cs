/*
 * Form-posts a parameter dictionary over HTTP and returns the answer as text. BuildQuery also
 * decides which parameters are actually sent, since empty ones are dropped.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 网络工具类：以表单方式提交请求并取回应答
    /// </summary>
    public class WebUtils
    {
        /// <summary>
        /// 请求超时（毫秒）
        /// </summary>
        public int Timeout { get; set; } = 100000;

        /// <summary>
        /// Posts the parameters as a form; an answer whose status is not a success becomes an AopException
        /// with the status code and the answer's text.
        /// </summary>
        public string DoPost(string url, IDictionary<string, string> parameters, string charset)
        {
            Encoding encoding = Encoding.GetEncoding(string.IsNullOrWhiteSpace(charset) ? "utf-8" : charset);
            // A new HttpClient on each call picks up the current Timeout: 100000 ms, or 100
            // seconds, unless SetTimeout changed it.
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Timeout) })
            {
                var content = new StringContent(BuildQuery(parameters), encoding, "application/x-www-form-urlencoded");
                using (HttpResponseMessage response = client.PostAsync(url, content).GetAwaiter().GetResult())
                {
                    // The body is decoded with the caller's charset, whatever charset the server
                    // declares. It is read before the status check, so errors carry the server's
                    // text.
                    string body = encoding.GetString(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new AopException((int)response.StatusCode, body);
                    }
                    return body;
                }
            }
        }

        /// <summary>
        /// 组装普通文本请求参数（值为空的参数不提交）
        /// </summary>
        public static string BuildQuery(IDictionary<string, string> parameters)
        {
            var postData = new StringBuilder();
            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.Key) || string.IsNullOrEmpty(item.Value))
                {
                    continue;
                }
                if (postData.Length > 0)
                {
                    postData.Append('&');
                }
                // Uri.EscapeDataString percent-encodes non-ASCII characters as UTF-8 bytes and
                // spaces as %20. For {a:"x y", b:""} the result is "a=x%20y", in dictionary order.
                postData.Append(Uri.EscapeDataString(item.Key)).Append('=').Append(Uri.EscapeDataString(item.Value));
            }
            return postData.ToString();
        }
    }
}
