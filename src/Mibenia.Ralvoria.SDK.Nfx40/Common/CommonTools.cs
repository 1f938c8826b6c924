/*
 * Hashing helper that produces MD5 digests as lowercase hex text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Mibenia.Ralvoria.SDK.Nfx40.Common
{
    /// <summary>
    /// 公共工具
    /// </summary>
    public static class CommonTools
    {
        /// <summary>
        /// MD5加密（UTF-8，32位小写）
        /// </summary>
        /// <param name="input">明文</param>
        /// <returns>密文</returns>
        public static string EncryptMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null input is hashed as empty text. The 16-byte digest becomes 32 lowercase hex
                // characters, two per byte through "x2".
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
