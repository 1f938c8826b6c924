/*
 * Posts a prepared JSON body to the configured endpoint and reports whether the reply carried code
 * 0. Invoker reads the URL, key and secret from PushMessageSDKConfig. It adds fixed query
 * parameters plus an MD5 signature computed by EncryData from those same field values. Every
 * failure is turned into a false result. The timestamp is fixed when the instance is created, so
 * the signed value and the sent value stay equal for that instance.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace TelriDor.PushMessageSDK.QQD
{
    public class QQDMessage
    {
        /// <summary>
        /// 打印规则：时间戳
        /// 根据实际配置所得到时间数据
        /// </summary>
        string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// 打印规则：客户端类型
        /// 必须为json
        /// </summary>
        string format = "json";

        /// <summary>
        /// 打印规则：当前版本号
        /// </summary>
        string version = "1.0";

        public bool Invoker(string json)
        {
            ResultData result = new ResultData();
            bool rep = false;
            try
            {
                // If no implementation was registered, or a key below is missing, the exception is
                // caught and false is returned.
                Dictionary<string, string> configs = PushMessageSDKConfig.Config.Load();
                #region 要注入的参数（必须在PushMessageSDKConfig里面配置IPushMessageSDKConfig的实现）
                string url = configs["XOP_Url"];
                string app_key = configs["AppKey"];
                string app_secret = configs["AppSecret"];

                #endregion
                var client = new RestClient(url);
                IRestRequest request = new RestRequest();
                request.AddJsonBody(json);
                request.AddParameter("timestamp", timestamp, ParameterType.QueryString);
                request.AddParameter("format", format, ParameterType.QueryString);
                request.AddParameter("app_key", app_key, ParameterType.QueryString);
                request.AddParameter("v", version, ParameterType.QueryString);
                request.AddParameter("sign_method", "md5", ParameterType.QueryString);
                // The signature uses the same timestamp, format and version fields added above.
                // Changing one without the other breaks the match.
                request.AddParameter("sign", EncryData(json, app_secret, app_key), ParameterType.QueryString);

                // The body is a raw JSON string. AddJsonBody serializes it, so the body may be
                // sent as a quoted JSON string rather than the object itself.
                var repData = client.Execute(request, Method.POST);
                if (repData != null)
                {
                    // A non-JSON reply makes deserialization throw, which yields false. An empty
                    // reply gives null, which also yields false.
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResultData>(repData.Content);
                    if (result != null && result.code == 0)
                    {
                        rep = true;
                    }
                }
            }
            catch (Exception)
            {
                return rep;
            }
            return rep;
        }

        #region 私有类和方法
        /// <summary>
        /// 对发送内容进行签名
        /// </summary>
        public string EncryData(string json, string appsecret,string app_key)
        {
            // The signed text is the secret, then the parameter names and values in alphabetical
            // order of name (app_key, format, sign_method, timestamp, v), then the body, then the
            // secret again.
            return EncryptWithMD5(appsecret + "app_key"+app_key+"format" + format + "sign_methodmd5timestamp" + timestamp + "v" + version + json + appsecret);
        }

        /// <summary>
        /// 返回信息处理
        /// </summary>
        public class ResultData
        {
            /// <summary>
            /// This must be 0 for success. A reply without a code field deserializes to 0 as well.
            /// </summary>
            public int code;
            public string errorMessage { get; set; }
        }
        #endregion

        #region md加密
        /// <summary>
        /// MD5加密
        /// </summary>
        public static string EncryptWithMD5(string source)
        {
            // Hashes the UTF-8 bytes, so non-ASCII text in the body changes the digest according
            // to that encoding.
            byte[] sor = Encoding.UTF8.GetBytes(source);
            MD5 md5 = MD5.Create();
            byte[] result = md5.ComputeHash(sor);
            StringBuilder strbul = new StringBuilder(40);
            for (int i = 0; i < result.Length; i++)
            {
                // "X2" writes each of the 16 bytes as two uppercase hex digits, giving a
                // 32-character string.
                strbul.Append(result[i].ToString("X2"));
            }
            return strbul.ToString();
        }
        #endregion
    }
}
