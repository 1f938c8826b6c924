/*
 * RSA signing and verification for the licence protocol, plus the check that unlocks stored
 * licence content. GetSignContent produces the canonical text that DefaultAopClient signs.
 * RSASignCharSet signs that text with a private key read by ReadPrivateKey, and RSACheckContent
 * verifies server signatures with a public key. Content_CheckSignAndReturn applies these to a
 * stored record: it verifies first, then AES-decrypts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GartaDor.SDK.Entitys;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 签名与验签（RSA：SHA1，RSA2：SHA256；密钥为 Base64 文本）
    /// </summary>
    public class Signature
    {
        /// <summary>
        /// 授权服务的签名公钥（与 DogSignCheck、SignContent 所用相同）
        /// </summary>
        internal const string ServerPublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAsy3Nj4qCsJNafLQh2UMRoQ4o+BYmwyetkn2VM2utK8P30LEDIT3Z1MVTVaPrjsyV34OxWimi3j/GRqnwzLXhZ6bn/eyhLD6EJFfUv6raeKA/m2tCOVnFJscf61JsJfRKKRHNELPOr2zhk1TpcVqXN7ZuGd+as4SVmbCKUWvlApza9Yi+9DBw3pWaXN9qNWVSu6Ztawb2wa+IBuKsbC5dnJijqUGIvM2JK3UTByeQX8dyAHZL6I2cg+5vEPHzS5zgjK0Bhuh9eFIPffp0iEgA+BGH3aYaSZnGKe8GhTEY3OpS9RZchnJG1AXN81ll4CL70urx/YdNKTDQRnLi5e6ELQIDAQAB";

        /// <summary>
        /// 待签名内容：按键名排序，跳过空值，以 key=value&amp;key=value 连接
        /// </summary>
        public static string GetSignContent(IDictionary<string, string> parameters)
        {
            var content = new StringBuilder();
            // Ordinal order puts uppercase before lowercase. For {b:"2", a:"1", c:""} the result
            // is "a=1&b=2". Values are not escaped here, unlike in WebUtils.BuildQuery.
            foreach (var item in parameters.OrderBy(pre => pre.Key, StringComparer.Ordinal))
            {
                if (string.IsNullOrEmpty(item.Key) || string.IsNullOrEmpty(item.Value))
                {
                    continue;
                }
                if (content.Length > 0)
                {
                    content.Append('&');
                }
                content.Append(item.Key).Append('=').Append(item.Value);
            }
            return content.ToString();
        }

        /// <summary>
        /// Any key, sign or format that can't be read counts as a failed check.
        /// </summary>
        public static bool RSACheckContent(string signContent, string sign, string publicKey, string charset, string signType, bool keyFromFile)
        {
            // Empty inputs fail at once, without touching the key.
            if (string.IsNullOrEmpty(signContent) || string.IsNullOrEmpty(sign) || string.IsNullOrEmpty(publicKey))
            {
                return false;
            }
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                    // The verified bytes are the content encoded in the given charset, so both
                    // sides must use the same charset; null means utf-8.
                    byte[] data = Encoding.GetEncoding(charset ?? "utf-8").GetBytes(signContent);
                    return rsa.VerifyData(data, Convert.FromBase64String(sign), HashName(signType), RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool RSA2CheckContent_UTF8(string signContent, string sign, string publicKey)
        {
            // Fixes utf-8 and SHA-256, the form Content_CheckSignAndReturn needs for stored
            // content.
            return RSACheckContent(signContent, sign, publicKey, "utf-8", "RSA2", false);
        }

        /// <summary>
        /// Throws AopException when the private key can't be read.
        /// </summary>
        public static string RSASignCharSet(string data, string privateKey, string charset, bool keyFromFile, string signType)
        {
            using (RSA rsa = ReadPrivateKey(privateKey))
            {
                // Null data signs empty text. Only an unreadable key becomes AopException; other
                // errors, such as an unknown charset, pass through unchanged.
                byte[] bytes = Encoding.GetEncoding(charset ?? "utf-8").GetBytes(data ?? "");
                return Convert.ToBase64String(rsa.SignData(bytes, HashName(signType), RSASignaturePadding.Pkcs1));
            }
        }

        /// <summary>
        /// Checks the server's sign over the stored content with the server's public key, then decrypts the
        /// content with its AES key. sContent stays empty when the sign does not check or the content can't
        /// be decrypted; redisStr is the record as kept in the cache.
        /// </summary>
        public static void Content_CheckSignAndReturn(FMD_RENSATRASysadmin_Model model, out string sContent, out string redisStr)
        {
            sContent = "";
            redisStr = "";
            // The sign covers the encrypted Content, so it is checked before any decryption is
            // tried.
            if (model == null || !RSA2CheckContent_UTF8(model.Content, model.Sign, ServerPublicKey))
            {
                return;
            }
            try
            {
                sContent = Encrypt.AesDecrypt(model.Content, model.Aes);
                redisStr = model.ToJsonString();
            }
            catch (Exception ex)
            {
                LogUtils.Debug("授权内容解密失败", ex);
                // Both outputs end empty on failure, because redisStr is only assigned after
                // decryption succeeds.
                sContent = "";
            }
        }

        internal static RSA ReadPrivateKey(string privateKey)
        {
            // The caller owns the returned instance and must dispose it; on failure it is disposed
            // here.
            RSA rsa = RSA.Create();
            try
            {
                // Bad Base64 raises FormatException, which the outer catch turns into
                // AopException.
                byte[] key = Convert.FromBase64String(privateKey);
                try
                {
                    // PKCS#8 is tried first, then a bare PKCS#1 RSAPrivateKey; if both fail, the
                    // second error's message is the one reported.
                    rsa.ImportPkcs8PrivateKey(key, out _);
                }
                catch (CryptographicException)
                {
                    rsa.ImportRSAPrivateKey(key, out _);
                }
                return rsa;
            }
            catch (Exception ex)
            {
                rsa.Dispose();
                throw new AopException(-1, "私钥格式错误：" + ex.Message);
            }
        }

        private static HashAlgorithmName HashName(string signType)
        {
            // The match ignores case, so "rsa2" also means SHA-256; any other value, null
            // included, falls back to SHA-1.
            return "RSA2".Equals(signType, StringComparison.OrdinalIgnoreCase) ? HashAlgorithmName.SHA256 : HashAlgorithmName.SHA1;
        }
    }
}
