/*
 * Pushes one record notification to the configured endpoint: QQDSendMessage builds the body
 * through BasInfoService, then Invoker reads URL, key and secret from QuanQDSDKConfig, adds signed
 * query parameters and POSTs. The sign is an uppercase hex MD5 over the secret, the fixed
 * parameters, the timestamp, the body and the secret again. The timestamp is fixed when the
 * instance is created, so reusing one instance reuses that time. Success means the response's code
 * deserializes to 0.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TelriDor.QuanQDSDK
{
    /// <summary>
    /// 消息推送类
    /// 使用：  bool blisSend =  new SendPostMessage().QQDSendMessage(Id, baseinfotype, operationType);
    /// </summary>
    public class SendPostMessage
    {
        /// <summary>
        /// Set once at construction; both the query string and EncryData read this same value, so
        /// the signed timestamp matches the sent one.
        /// </summary>
        string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");//时间戳[yyyy-MM-dd HH:mm:ss]
        string format = "json";
        string version = "1.0";
        public class ResultData
        {
            public int code;
            public string errorMessage { get; set; }

        }

        /// <summary>
        /// 通知方法，请将想要通知的内容Id和类型等传入，然后扔到这个方法里。
        /// </summary>
        /// <param name="Id">推送id</param>
        /// <param name="baseinfotype">数据类型</param>
        /// <param name="operationType">操作类型：add，update，delete，post</param>
        /// <returns>bool</returns>
        public bool QQDSendMessage(int Id, string baseinfotype, string operationType, int billType = 0,int omstype = 0, int isErp = 0)
        {
            
            IBasInfoService basinfo = new BasInfoService();
            string json = basinfo.GetBasData(Id, baseinfotype, operationType,billType,omstype,isErp);
            // False on any exception, null response, unparsable reply or nonzero code.
            bool isfinsh = Invoker(json);
            return isfinsh;

            
        }

        /// <summary>
        /// 内部实现方法
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private bool Invoker(string json)
        {
            ResultData data = new ResultData();
            bool defaultvalue = false;//默认情况下判断条件在此
            try
            {
                // Throws if no provider is registered or a key is missing; the catch turns either
                // into false.
                var appkey_appsecret = QuanQDSDKConfig.Config.Load();

                string url = appkey_appsecret["XOP_Url"];
                string appkey = appkey_appsecret["AppKey"];
                string appsecret = appkey_appsecret["AppSecret"];
                RestClient client = new RestClient(url);
                IRestRequest request = new RestRequest();
                request.AddJsonBody(json);
                request.AddParameter("timestamp", timestamp, ParameterType.QueryString);//时间戳[yyyy-MM-dd HH:mm:ss]
                request.AddParameter("format", format, ParameterType.QueryString);//响应格式[json/xml]
                request.AddParameter("app_key", appkey, ParameterType.QueryString);//分配给应用的值
                request.AddParameter("v", version, ParameterType.QueryString);//版本号
                request.AddParameter("sign_method", "md5", ParameterType.QueryString);//md5
                // The signature covers the same json string given to AddJsonBody and the same
                // timestamp as the query.
                request.AddParameter("sign", EncryData(json, appsecret, appkey), ParameterType.QueryString);//签名

                var r = client.Execute(request, Method.POST);
                if (r != null)
                {
                    data = JsonConvert.DeserializeObject<ResultData>(r.Content);
                    // e.g. {"code":0} gives true; a reply without code also deserializes to 0 and
                    // counts as success.
                    if (data != null && data.code == 0)
                    {
                        defaultvalue = true;
                    }
                }
            }
            catch (Exception)
            {

                return defaultvalue;
            }
            return defaultvalue;
        }        

        public string EncryData(string json, string appsecret, string app_key)
        {
            //appSecret + "app_key" + app_key + "format" + format + "sign_method" + "md5" + "timestamp" + timestamp + "v" + v + json + appSecret，使用md5进行加密编码  
        
            string s1 = appsecret + "app_key" + app_key + "format" + format+ "sign_method"+ "md5" + "timestamp" + timestamp + "v" + version + json + appsecret;
            // Parameter names and values are joined in alphabetical name order with no separators,
            // wrapped by the secret on both ends.
            string s2 = EncryptWithMD5(s1);
            return s2;
        }

        public static string EncryptWithMD5(string source)
        {
            byte[] sor = Encoding.UTF8.GetBytes(source);
            MD5 md5 = MD5.Create();
            byte[] result = md5.ComputeHash(sor);
            StringBuilder strbul = new StringBuilder(40);
            for (int i = 0; i < result.Length; i++)
            {
                // Each byte becomes two uppercase hex digits, so the 16-byte MD5 yields a
                // 32-character string.
                strbul.Append(result[i].ToString("X2")); //加密结果"X2"转换为十六进制字符
            }
            return strbul.ToString();
        }
    }
}
