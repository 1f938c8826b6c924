/*
 * Groups string cipher and hash helpers that share no state. DesDecrypt and Encrypt form a DES
 * pair that uses the key string's bytes as both key and IV, so the key must come to 8 bytes.
 * Standard Base64 from Encrypt passes through DesDecrypt unchanged, because its character mapping
 * only touches '-', '_' and '~'. AesEncryptor_Base64 and AesDecryptor_Base64 form an AES ECB pair
 * whose key GetKey first fits to 32 characters. MD5Encrypt returns a hex digest.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TelriDor.VelraLia.Common
{
    public class DES
    {
        /// <summary>
        /// 3DES解密
        /// </summary>
        /// <param name="pToDecrypt"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string DesDecrypt(string pToDecrypt, string key)
        {
            // Maps a URL-friendly form back to Base64: '-' to '+', '_' to '/', and '~' to '='.
            pToDecrypt = pToDecrypt.Replace("-", "+");
            pToDecrypt = pToDecrypt.Replace("_", "/");
            pToDecrypt = pToDecrypt.Replace("~", "=");

            byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                // DES needs an 8-byte key and IV, so an 8-character ASCII key such as "abcdefgh"
                // works and any other length throws from the setter. For ASCII-only keys, ASCII
                // here gives the same bytes as UTF-8 in Encrypt.
                des.Key = Encoding.ASCII.GetBytes(key);
                des.IV = Encoding.ASCII.GetBytes(key);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // Padding is checked here, so a wrong key usually throws a
                    // CryptographicException. This method does not catch it.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                // MemoryStream.ToArray still returns the bytes after the CryptoStream has closed
                // ms.
                string str = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return str;
            }
        }



        /// <summary>
        /// 创建Hash,
        /// 根据系统的加密算法加密
        /// </summary>
        /// <param name="sourceString">加密串</param>
        /// <param name="key">密钥</param>
        /// <returns>加密后的16进制散列串</returns>
        public static string Encrypt(string sourceString, string key)
        {
            byte[] btKey = Encoding.UTF8.GetBytes(key);
            byte[] btIV = Encoding.UTF8.GetBytes(key);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] inData = Encoding.UTF8.GetBytes(sourceString);
                try
                {
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(btKey, btIV), CryptoStreamMode.Write))
                    {
                        cs.Write(inData, 0, inData.Length);
                        cs.FlushFinalBlock();
                    }
                    // Output is always whole 8-byte blocks. For example, 3 bytes of input give 8
                    // bytes and 12 Base64 characters, and 8 bytes give 16 bytes and 24 characters.
                    return Convert.ToBase64String(ms.ToArray());
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Aes加密，并Base54编码
        /// </summary>
        /// <param name="EncryptStr">待加密字符串</param>
        /// <param name="Key">密钥（32位）</param>
        /// <returns>加密后的字符串</returns>
        public static string AesEncryptor_Base64(string EncryptStr, string Key)
        {
            try
            {
                // After GetKey, an ASCII key gives 32 bytes and so AES-256. A key with non-ASCII
                // characters encodes to more than 32 UTF-8 bytes, the Key setter rejects it, and
                // the method returns null.
                Key = GetKey(Key);
                byte[] keyArray = Encoding.UTF8.GetBytes(Key);
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(EncryptStr);

                RijndaelManaged rDel = new RijndaelManaged();
                rDel.Key = keyArray;
                // ECB takes no IV, so only the key has to match between encryption and decryption.
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = rDel.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                return Convert.ToBase64String(resultArray, 0, resultArray.Length);

            }
            catch (Exception e)
            {
                // Any failure here, including a null key or null text, returns null instead of an
                // exception.
                return null;
            }
        }

        /// <summary>
        /// 传输Base64编码解码，然后Aes解密
        /// </summary>
        /// <param name="DecryptStr">待解密字符串</param>
        /// <param name="Key">密钥（32位）</param>
        /// <returns>解密后的字符串</returns>
        public static string AesDecryptor_Base64(string DecryptStr, string Key)
        {
            try
            {
                Key = GetKey(Key);
                byte[] keyArray = Encoding.UTF8.GetBytes(Key);
                byte[] toEncryptArray = Convert.FromBase64String(DecryptStr);

                RijndaelManaged rDel = new RijndaelManaged();
                rDel.Key = keyArray;
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = rDel.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return Encoding.UTF8.GetString(resultArray);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// 不足32用空格补齐
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetKey(string key)
        {
            // Pads one space at a time, then keeps the first 32 characters. For example, "abc"
            // becomes "abc" plus 29 spaces, and a 40-character key loses its last 8. A null key
            // throws at key.Length.
            while (key.Length < 32)
            {
                key += " ";
            }
            key = key.Substring(0, 32);
            return key;
        }


        /// <summary>
        /// MD5--字符在前面，十六进制在后面 
        /// </summary>
        /// <param name="EncryptStr"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string EncryptStr)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(EncryptStr));

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes each of the 16 digest bytes as two lowercase hex digits, so the
                // result is always 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString().ToLower().Trim();
        }
    }
}
