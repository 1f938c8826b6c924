/*
 * Holds the app ID and secret that an API provider is built with. The constructor stores both
 * values, and both stay settable afterwards.
 */
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Parser;
using GartaDor.SDK.Util;
using Galbenia.Web.Script;

namespace GartaDor.SDK.Provider
{
    /// <summary>
    /// API默认配置
    /// </summary>
    public class ApiDefaultConfiguration : IApiConfiguration
    {

        public ApiDefaultConfiguration(string appID,string appSecret)
        {
            AppID = appID;
            AppSecret = appSecret;
        }

         
        /// <summary>
        /// appid
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 密钥
        /// </summary>
        public string AppSecret { get; set; }
    }
}
