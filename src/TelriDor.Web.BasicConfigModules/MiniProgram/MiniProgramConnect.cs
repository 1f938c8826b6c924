/*
 * Obtains an access token from a configured server by sending a form POST to its getToken endpoint
 * and returning the response text. The server base address comes from the MiniProgram.ServerURL
 * setting, with a local address used when that setting is blank. The body carries the app id, the
 * app secret AES-encrypted with the static key, and an MD5 sign built over the id and the
 * unencrypted secret. All credentials and the key are static fields, so every caller shares them.
 */
using Galbenia.Configuration;
using TelriDor;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Encrypt.AES;
using JalviTec.Standard.Encrypt.md5;

namespace TelriDor.Web.BasicConfigModules.MiniProgram
{
    /// <summary>
    /// 小程序连接辅助类
    /// </summary>
    public class MiniProgramConnect
    {
        protected static string AppId = "YOUR_APP_ID";
        protected static string AppSecret = "YOUR_APP_SECRET";
        //管控系统获取到的公钥
        protected static string ServerPublicKey = "YOUR_SERVER_PUBLIC_KEY";
        /// <summary>
        /// Sixteen characters, matching the 128-bit key size chosen in EncryContent, which passes
        /// it as both the second and third arguments.
        /// </summary>
        protected static string AESKey = "YOUR_AES_KEY_16C";

        /// <summary>
        /// 请求小程序获取令牌
        /// </summary>
        /// <returns></returns>
        public static string GetToken()
        {
            string url = GetMiniProgramAddress();
            string paraUrlCoded = "";
            //设置http请求
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url+ "/api/authentication/getToken");
            request.Method = "POST";
            request.CookieContainer = new CookieContainer();
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";

            //添加请求参数
            paraUrlCoded += "AppId=" + AppId;
            // Only the secret is encrypted, while the sign on the next line is computed from the
            // plain AppSecret.
            paraUrlCoded += "&AppSecret=" + EncryContent(AppSecret);
            paraUrlCoded += "&sign=" + md5Sign();

            //得到byte[]
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(paraUrlCoded); 
            //设置Response
            request.ContentLength = payload.Length;
            // 300000 ms, so a call can block for up to five minutes.
            request.Timeout = 300000;
            // The whole body must be written and the stream closed before GetResponse is called.
            using (System.IO.Stream writer = request.GetRequestStream())
            {
                writer.Write(payload, 0, payload.Length);
            }
            //发送请求，获取返回值
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8"));
                string content = reader.ReadToEnd();
                // GetResponse throws WebException for most error statuses, so this check separates
                // OK from other success codes such as 201, which return null.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return content;
                }
                return null;
            }
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="content">待加密内容</param>
        /// <returns></returns>
        private static string EncryContent(string content)
        {
            return AESUtils.Encrypt(content, AESKey, AESKey, AESUtils.AesKey_Size.Key128);
        }

        /// <summary>
        /// 请求签名-md5
        /// </summary>
        /// <returns></returns>
        private static string md5Sign()
        {
            var requestDic = new Dictionary<string, string>();
            requestDic.Add("appid", AppId);//id
            requestDic.Add("appsecret", AppSecret);//密钥
            // The appid and appsecret pair, with the plain secret, is turned into sign content,
            // and its MD5 becomes the sign field value.
            return MD5Utils.GetCustomMD5(SignUtils.GetSignContent(requestDic, ""));
        }

        /// <summary>
        /// 获得小程序服务端网站地址
        /// </summary>
        public static string GetMiniProgramAddress()
        {
            // A missing setting returns the empty default, and the blank check below turns that
            // into the fallback address.
            string address = AppSettings.GetString("MiniProgram.ServerURL", string.Empty);
            //如果没有获得则给一个默认的地址
            if (address.IsNullOrWhiteSpace())
            {
                return "https://localhost:5001";
            }
            else
            {
                return address;
            }
        }
    }
}
