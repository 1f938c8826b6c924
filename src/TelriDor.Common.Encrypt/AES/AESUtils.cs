/*
 * Turns strings into AES keys and IVs and encrypts or decrypts text with them in two schemes.
 * Encrypt and Descrypt fit any key or IV string to 16 ASCII bytes through GetLegalKey and
 * GetLegalIV, so both sides must pass the same strings. They run in RijndaelManaged's default CBC
 * mode with PKCS7 padding. GetKey and GetIV produce strings that already have that length.
 * AesEncryptToJava and AesDecryptToJava instead hash the key with MD5 to get 16 bytes and use ECB
 * with PKCS7 padding. All ciphertext travels as Base64.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace TelriDor.Common.Encrypt.AES
{
    public class AESUtils
    {
        public static string GetIV()
        {
            // The fixed string passed here is already 16 characters long, so GetLegalIV returns it
            // unchanged.
            return Encoding.ASCII.GetString(GetLegalIV("O4ghjAGhg7BrNIf0"));
        }

        public static string GetKey()
        {
            // 12 random bytes encode to exactly 16 Base64 characters (12 / 3 * 4), which matches
            // the 16-byte key length, so GetLegalKey neither cuts nor pads them.
            byte[] bytes = new byte[12];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            string str = Convert.ToBase64String(bytes);
            return Encoding.ASCII.GetString(GetLegalKey(str));
        }

        /// <summary>
        /// 得到符合要求秘钥。
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        private static byte[] GetLegalKey(string Key)
        {
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                aes.KeySize = 128;
                string sTemp = Key;
                // The generated key is thrown away; it is made only to learn the key length, which
                // is 16 bytes for KeySize 128, so lTemp is 16.
                aes.GenerateKey();
                int lTemp = aes.Key.Length;
                // Longer strings keep their first 16 characters and shorter ones are padded with
                // spaces, so "abc" becomes "abc" followed by 13 spaces; two keys sharing their
                // first 16 characters give the same key.
                if (sTemp.Length > lTemp)
                {
                    sTemp = sTemp.Substring(0, lTemp);
                }
                else if (sTemp.Length < lTemp)
                {
                    sTemp = sTemp.PadRight(lTemp, ' ');
                }
                // Encoding.ASCII turns each non-ASCII character into '?', so the byte count always
                // equals the fitted length.
                return ASCIIEncoding.ASCII.GetBytes(sTemp);
            }
        }

        private static byte[] GetLegalIV(string iv = "")
        {
            // A null, empty or whitespace iv falls back to a fixed built-in string, which is then
            // cut to the IV length like any other.
            iv = string.IsNullOrWhiteSpace(iv) ? "E4ghj*Ghg7!rNIfb&95GUY86GfghUb#er57HBh(u%g6HJ($jhWk7&!hg4ui%$hjk" : iv;
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                aes.KeySize = 128;
                aes.GenerateIV();
                // The IV length follows the default 128-bit block size, so ivLen is 16 whatever
                // KeySize is.
                int ivLen = aes.IV.Length;
                if (iv.Length > ivLen)
                {
                    iv = iv.Substring(0, ivLen);
                }
                else if (iv.Length < ivLen)
                {
                    iv = iv.PadRight(ivLen, ' ');
                }
                return ASCIIEncoding.ASCII.GetBytes(iv);
            }
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static string Encrypt(string Source, string key, string iv = "")
        {
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                byte[] byt = Encoding.UTF8.GetBytes(Source);
                using (var ms = new MemoryStream())
                {
                    // Key and IV are assigned before CreateEncryptor, which takes the values
                    // current at that moment.
                    aes.Key = GetLegalKey(key);
                    aes.IV = GetLegalIV(iv);

                    using (var cryptoStream = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(byt, 0, byt.Length);
                        // FlushFinalBlock writes the last padded block into ms; ToArray is read
                        // before the CryptoStream is disposed, so without this call the output
                        // would lack its final block.
                        cryptoStream.FlushFinalBlock();
                        // MemoryStream.ToArray still works after Close, so closing first loses no
                        // data.
                        ms.Close();
                        return Convert.ToBase64String(ms.ToArray());
                    }


                }
            }
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static string Descrypt(string Source, string key, string iv = "")
        {
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                // Throws FormatException when Source is not valid Base64.
                byte[] byt = Convert.FromBase64String(Source);
                using (MemoryStream ms = new MemoryStream(byt, 0, byt.Length))
                {
                    aes.Key = GetLegalKey(key);
                    aes.IV = GetLegalIV(iv);

                    using (CryptoStream cryptoStream = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (StreamReader reader = new StreamReader(cryptoStream))
                        {
                            // StreamReader decodes the plaintext as UTF-8 by default, matching the
                            // UTF-8 bytes Encrypt wrote.
                            return reader.ReadToEnd();
                        }
                    }

                }
            }
        }

        public static string AesEncryptToJava(string Source, string key)
        {
            //密钥转为字节数组
            var md5 = new MD5CryptoServiceProvider();
            // MD5 always yields 16 bytes, so any key string becomes an AES-128 key.
            byte[] keyMd5 = md5.ComputeHash(Encoding.UTF8.GetBytes(key));

            // A null or empty Source returns null instead of ciphertext.
            if (String.IsNullOrEmpty(Source))
            {
                return null;
            }
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(Source);
            // No IV is set because ECB does not use one.
            var rm = new RijndaelManaged
            {
                //位补齐加密算法.
                Padding = PaddingMode.PKCS7, //PaddingMode.PKCS7 加密解密都不报错
                Mode = CipherMode.ECB,
                Key = keyMd5
            };
            ICryptoTransform cTransform = rm.CreateEncryptor();
            // TransformFinalBlock encrypts the whole input in one call and appends PKCS7 padding,
            // so 5 bytes of text give one 16-byte block and exactly 16 bytes give two.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string AesDecryptToJava(string Source, string key)
        {
            if (String.IsNullOrEmpty(Source))
            {
                return null;
            }
            //密钥转为字节数组
            var md5 = new MD5CryptoServiceProvider();
            byte[] keyMd5 = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            //反64转换字符串
            byte[] toEncryptArray = Convert.FromBase64String(Source);
            var rm = new RijndaelManaged
            {
                //位补齐加密算法.
                Padding = PaddingMode.PKCS7, //PaddingMode.PKCS7 加密解密都不报错
                Mode = CipherMode.ECB,
                Key = keyMd5
            };
            ICryptoTransform cTransform = rm.CreateDecryptor();
            // Decryption strips the PKCS7 padding before the bytes are read back as UTF-8.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Encoding.UTF8.GetString(resultArray);
        }

    }
}
