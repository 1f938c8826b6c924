/*
 * Obtains an access token from the mini-program service. GetToken posts a form body to the
 * authentication endpoint and returns the raw response text. The body holds the configured AppId,
 * the AppSecret encrypted by EncryContent, and an MD5 signature over the app id and plain secret
 * from md5Sign. The four static credential strings are copied from AppConfig.Current once, when
 * the type is first initialised, so later configuration changes are not picked up.
 * GetMiniProgramAddress supplies the base address for this call and for the other mini-program
 * requests.
 */
using System;
using System.Net;
using System.Collections.Generic;
using JalviTec.Standard.Encrypt.AES;
using JalviTec.Standard.Encrypt.md5;
using JalviTec.Standard.Encrypt;
using TelriDor.Web.Core.Config;

namespace TelriDor.Web.CommonModules.MiniProgram
{
    public class MiniProgramBase 
    {
        protected static string AppId = AppConfig.Current.AppId;
        protected static string AppSecret = AppConfig.Current.AppSecret;
        protected static string ServerPublicKey = AppConfig.Current.ServerPublicKey;
        protected static string AESKey = AppConfig.Current.AESKey;

        /// <summary>
        /// Only a 200 OK returns the body, unparsed. Any other status that GetResponse does not
        /// already turn into a WebException falls through to null. SendMessage.AppSenMessage puts
        /// this value straight after "bearer " in its Authorization header.
        /// </summary>
        public static string GetToken()
        {
            string apiUrl = GetMiniProgramAddress();
            string responseContent = "";
            var req = (HttpWebRequest)WebRequest.Create(apiUrl + "/api/authentication/getToken");
            req.Method = "POST";
            req.CookieContainer = new CookieContainer();
            req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // AppId, the ciphertext and the sign are appended as they are, without URL encoding,
            // unlike the Content fields sent by the other mini-program calls.
            responseContent = responseContent + "AppId=" + AppId;
            responseContent = responseContent + "&AppSecret=" + EncryContent(AppSecret);
            responseContent = responseContent + "&sign=" + md5Sign();
            var byteData = System.Text.Encoding.UTF8.GetBytes(responseContent);
            var length = byteData.Length;
            req.ContentLength = length;
            // Timeout is in milliseconds, so 300000 allows five minutes for the request stream and
            // the response.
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
                    return result;
                }

            }
            return null;
        }

        /// <summary>
        /// Passes AESKey to AESUtils both as key and as vector, with the 128-bit size option. The
        /// resulting string is what the token endpoint receives as AppSecret.
        /// </summary>
        private static string EncryContent(String content)
        {
            return AESUtils.Encrypt(content,     //待加密内容
                                   AESKey,       //密钥 
                                   AESKey,        //向量 
                                   AESUtils.AesKey_Size.BIT128); //密钥长度
        }

        /// <summary>
        /// Puts appid and the plain appsecret into a dictionary, turns it into one string with
        /// SignUtils.GetSignContent (second argument empty), then hashes that string with
        /// MD5Utils.GetCustomMD5.
        /// </summary>
        private static string md5Sign()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("appid", AppId);
            d.Add("appsecret", AppSecret);
            string toSignContent = SignUtils.GetSignContent(d, "");
            return MD5Utils.GetCustomMD5(toSignContent);
        }

        /// <summary>
        /// Uses MiniProgramUrl when it has any non-whitespace text; null, empty or blank falls back
        /// to the built-in default address. Callers append paths that start with '/'.
        /// </summary>
        public static string GetMiniProgramAddress()
        {
            string RealUrl = AppConfig.Current.MiniProgramUrl;
            return string.IsNullOrWhiteSpace(RealUrl) ? "https://sapp.erp-cloud.example" : RealUrl;
        }
    }
}
