// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// AES, cipher text as Base64: 128-bit keys are the ERP's own TelriDor.Common.Encrypt.AES.AESUtils; 256-bit keys
// take the text key (UTF-8, zero-padded or cut to 32 bytes), CBC with the text IV or ECB without one, PKCS#7.
// Decrypting what is no such cipher text gives empty text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace JalviTec.Standard.Encrypt.AES
{
    public static class AESUtils
    {
        public enum AesKey_Size
        {
            Size128 = 128,
            Size_128 = 128,
            size128 = 128,
            BIT128 = 128,
            Size256 = 256,
            Key128 = 128
        }

        public static string Encrypt(string text, string key, string iv = "", AesKey_Size size = AesKey_Size.Size128)
        {
            if (size != AesKey_Size.Size256)
                return TelriDor.Common.Encrypt.AES.AESUtils.Encrypt(text ?? string.Empty, key, iv);
            using (Aes aes = Create(key, size))
            {
                byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                byte[] cipher = string.IsNullOrEmpty(iv) ? aes.EncryptEcb(data, PaddingMode.PKCS7) : aes.EncryptCbc(data, Bytes(iv, 16), PaddingMode.PKCS7);
                return Convert.ToBase64String(cipher);
            }
        }

        public static string Descrypt(string cipherText, string key, string iv = "", AesKey_Size size = AesKey_Size.Size128)
        {
            if (string.IsNullOrWhiteSpace(cipherText))
                return string.Empty;
            try
            {
                if (size != AesKey_Size.Size256)
                    return TelriDor.Common.Encrypt.AES.AESUtils.Descrypt(cipherText, key, iv);
                using (Aes aes = Create(key, size))
                {
                    byte[] cipher = Convert.FromBase64String(cipherText);
                    byte[] data = string.IsNullOrEmpty(iv) ? aes.DecryptEcb(cipher, PaddingMode.PKCS7) : aes.DecryptCbc(cipher, Bytes(iv, 16), PaddingMode.PKCS7);
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Decrypts with no key of the caller's (the empty key).
        /// </summary>
        public static string DescryptNone(string cipherText)
        {
            return Descrypt(cipherText, string.Empty, string.Empty);
        }

        private static Aes Create(string key, AesKey_Size size)
        {
            Aes aes = Aes.Create();
            aes.Key = Bytes(key, (int)size / 8);
            return aes;
        }

        private static byte[] Bytes(string text, int length)
        {
            byte[] bytes = new byte[length];
            byte[] given = Encoding.UTF8.GetBytes(text ?? string.Empty);
            Array.Copy(given, bytes, Math.Min(given.Length, length));
            return bytes;
        }
    }
}
