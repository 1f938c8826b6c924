/*
 * Supplies fixed configuration strings: a key, an app ID and a product code. Each method returns
 * the same literal on every call, with no lookup or caching.
 */
using System.Web;
namespace GartaDor.SDK.Util
{
    internal class InfoUtil
    {
        /// <summary>
        /// 获得aeskey
        /// </summary>
        /// <returns></returns>
        internal static string GetAesKey()
        {
            return "YOUR_AES_KEY";
        }
        /// <summary>
        /// 获得appid
        /// </summary>
        /// <returns></returns>
        internal static string GetAppID()
        {
            return  "YOUR_APP_ID";
        }

        /// <summary>
        /// 获得产品编码
        /// </summary>
        /// <returns></returns>
        internal static string GetProdCode()
        {
            return "S3";
        }
    }
}
