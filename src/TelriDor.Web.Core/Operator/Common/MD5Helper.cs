/*
 * Hashes a string with MD5 and returns the digest as hex text, for example for the item codes
 * built in PowerManager.GetItemKey.
 */
using System;
using System.Text;

namespace TelriDor.Web.Core.Operator.Common
{
    /// <summary>
    /// md5帮助类
    /// </summary>
    public class MD5Helper
    {
        /// <summary>
        /// 加md5密
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ConvertToMd5(string key)
        {
            // A null key throws from GetBytes; the bytes follow Encoding.Default.
            byte[] bytes = Encoding.Default.GetBytes(key);
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // BitConverter writes the 16 bytes as dash-separated uppercase pairs, so removing the
            // dashes leaves 32 hex characters.
            return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-","");
        }
    }
}
