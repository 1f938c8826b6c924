/*
 * Sends text as a JSON POST body in the given charset and decodes the reply's bytes with that same
 * charset, blocking until both steps finish.
 */
using System;
using System.Net.Http;
using System.Text;

namespace Galbenia.Web.Utils
{
    /// <summary>
    /// Posts a JSON text to a server and returns the answer's text.
    /// </summary>
    public class HttpUtils
    {
        public int Timeout { get; set; } = 100000;

        public string DoPost(string url, string data, string charset)
        {
            // A null or blank charset means utf-8. A name Encoding.GetEncoding does not know
            // throws before anything is sent.
            Encoding encoding = Encoding.GetEncoding(string.IsNullOrWhiteSpace(charset) ? "utf-8" : charset);
            // A new client is made for every call. Timeout is in milliseconds, so the default
            // 100000 is 100 seconds.
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Timeout) })
            using (var response = client.PostAsync(url, new StringContent(data ?? string.Empty, encoding, "application/json")).GetAwaiter().GetResult())
            {
                // The reply body is returned whatever the status code.
                return encoding.GetString(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
            }
        }
    }
}
