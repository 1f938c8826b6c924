/*
 * AES helpers for request content that delegate to AESUtils, plus a generator for new keys.
 */
using System;
using System.Security.Cryptography;
using TelriDor.Common.Encrypt.AES;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 请求内容加解密
    /// </summary>
    public class Encrypt
    {
        /// <summary>
        /// 生成一个新的AES密钥
        /// </summary>
        public static string CreateKey()
        {
            // 16 random bytes from the system RNG give a 24-character Base64 key ending in "==".
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        }

        public static string AesEncrypt(string content, string key)
        {
            return AESUtils.Encrypt(content, key);
        }

        public static string AesDecrypt(string content, string key)
        {
            return AESUtils.Descrypt(content, key);
        }
    }
}
