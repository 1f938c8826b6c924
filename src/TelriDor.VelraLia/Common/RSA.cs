/*
 * Hashes the source's Encoding.Default bytes with MD5 and keeps digest bytes 4 through 11. These
 * are returned as 16 lowercase hex characters without dashes. For non-ASCII text, the result
 * depends on the platform's default encoding.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TelriDor.VelraLia.Common
{
    public class RSA
    {
        /// <summary>
        /// The mD5 token dncrypt.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// 返回取16位的md5小写字符串
        /// 即签名sign=MD5(source) 
        /// 注：source = appid + type + deviceno + phone + smscode + DogNo + time + tokenno 
        /// </returns>
        public static string MD5TokenDncrypt(string source)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            return BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(source)), 4, 8).Replace("-", "").ToLower();

        }
    }
}
