/*
 * Pushes ERP user changes to the mini-program service as form-encoded POSTs. SaveMiniProgramUser
 * sends a JSON user list, and BatchDeleteMiniProgramUser sends a user guid string. Both take their
 * base address from MiniProgramBase.GetMiniProgramAddress and expect a bearer token the caller
 * already holds, for example from MiniProgramBase.GetToken. Both map the reply into
 * SendMessage.Response. A 200 OK body is deserialised as JSON. Any other status that reaches the
 * reading code becomes Status 0, with the raw body after a fixed failure prefix.
 */
using System.Net;
using Newtonsoft.Json;
using TelriDor.Web.Core.Config;

namespace TelriDor.Web.CommonModules.MiniProgram
{
    public class MiniProgramService
    {
        /// <summary>
        /// The JSON goes URL encoded in a form field named Content.
        /// </summary>
        public static SendMessage.Response SaveMiniProgramUser(string userListJson, string token)
        {
            // Each call builds a new HttpWebRequest with its own empty CookieContainer, so no
            // cookies carry over between calls.
            string apiUrl =MiniProgramBase.GetMiniProgramAddress();
            string responseContent = "";
            var req = (HttpWebRequest)WebRequest.Create(apiUrl + "/api/erp/AddUser");
            req.Method = "POST";
            req.CookieContainer = new CookieContainer();
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // The token is used exactly as given after "bearer "; a null token yields just "bearer
            // ", and rejecting that is left to the server.
            req.Headers.Add("Authorization", "bearer " + token);
            responseContent = responseContent + "Content=" + WebUtility.UrlEncode(userListJson);
            var byteData = System.Text.Encoding.UTF8.GetBytes(responseContent);
            var length = byteData.Length;
            req.ContentLength = length;
            // 300000 milliseconds, five minutes, as in the token request.
            req.Timeout = 300000;
            using (var reqStream = req.GetRequestStream())
            {
                reqStream.Write(byteData, 0, length);
            }
            using (var res = (HttpWebResponse)req.GetResponse())
            {
                //返回值

                var result = new System.IO.StreamReader(res.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8")).ReadToEnd();
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Message and Status are filled from matching JSON fields; a body that is not
                    // valid JSON makes JsonConvert throw instead of returning a failure Response.
                    return JsonConvert.DeserializeObject<SendMessage.Response>(result);
                }
                else
                {
                    // Status 0 marks a failed request; the prefix reads "request failed!" and is
                    // followed by whatever the server returned.
                    return new SendMessage.Response() { Status = 0, Message = "请求失败！" + result };
                }

            }
        }

        /// <summary>
        /// Unlike SaveMiniProgramUser, which URL-encodes its JSON, this appends uguids raw as the
        /// UGuids value. The string must therefore already be form-safe, and it reaches the server
        /// exactly as passed.
        /// </summary>
        public static SendMessage.Response BatchDeleteMiniProgramUser(string uguids, string token)
        {
            string apiUrl = MiniProgramBase.GetMiniProgramAddress();
            string responseContent = "";
            var req = (HttpWebRequest)WebRequest.Create(apiUrl + "/api/erp/batchDeleteUser");
            req.Method = "POST";
            req.CookieContainer = new CookieContainer();
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            req.Headers.Add("Authorization", "bearer " + token);
            responseContent = responseContent + "UGuids=" + uguids;
            var byteData = System.Text.Encoding.UTF8.GetBytes(responseContent);
            var length = byteData.Length;
            req.ContentLength = length;
            req.Timeout = 300000;
            using (var reqStream = req.GetRequestStream())
            {
                reqStream.Write(byteData, 0, length);
            }
            using (var res = (HttpWebResponse)req.GetResponse())
            {
                //返回值

                var result = new System.IO.StreamReader(res.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8")).ReadToEnd();
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<SendMessage.Response>(result);
                }
                else
                {
                    return new SendMessage.Response() { Status = 0, Message = "请求失败！" + result };
                }

            }
        }
    }
}
