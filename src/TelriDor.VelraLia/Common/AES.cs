/*
 * Encrypts UTF-8 text to Base64 and back using AES-128 in CBC mode with PKCS7 padding. Both
 * methods set up the cipher the same way. The key is 16 bytes cut or zero-padded from the
 * password's UTF-8 bytes, and the IV is the one static value. AESDecrypt therefore recovers text
 * only when given the same password that AESEncrypt used. Decryption catches every failure and
 * returns an empty string instead of throwing.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TelriDor.VelraLia.Common
{
    public class AES
    {
        /// <summary>
        /// Both directions share this IV. Its UTF-8 bytes must number exactly 16 to match the
        /// 128-bit block size, or the IV setter throws.
        /// </summary>
        private static string iv = "7045125792478750";

        public static string AESEncrypt(string text, string password)
        {
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.KeySize = 128;
            rijndaelCipher.BlockSize = 128;
            byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(password);
            // Key bytes start as zeros. Password "abc" fills 3 bytes and leaves 13 zeros. A
            // 20-byte password keeps only its first 16 bytes, so passwords that share their first
            // 16 UTF-8 bytes give the same key.
            byte[] keyBytes = new byte[16];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            System.Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            byte[] ivs = System.Text.Encoding.UTF8.GetBytes(iv);
            rijndaelCipher.IV = ivs;
            ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
            byte[] plainText = System.Text.Encoding.UTF8.GetBytes(text);
            // PKCS7 always pads to the next 16-byte boundary. For example, 5 bytes of text become
            // 16 bytes of ciphertext and 24 Base64 characters, and exactly 16 bytes become 32.
            return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
        }

        public static string AESDecrypt(string text, string password)
        {
            try
            {
                RijndaelManaged rijndaelCipher = new RijndaelManaged();
                rijndaelCipher.Mode = CipherMode.CBC;
                rijndaelCipher.Padding = PaddingMode.PKCS7;
                rijndaelCipher.KeySize = 128;
                rijndaelCipher.BlockSize = 128;
                byte[] encryptedData = Convert.FromBase64String(text);
                byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(password);
                byte[] keyBytes = new byte[16];
                int len = pwdBytes.Length;
                if (len > keyBytes.Length)
                {
                    len = keyBytes.Length;
                }
                System.Array.Copy(pwdBytes, keyBytes, len);
                rijndaelCipher.Key = keyBytes;
                byte[] ivs = System.Text.Encoding.UTF8.GetBytes(iv);
                rijndaelCipher.IV = ivs;
                byte[] plainText = rijndaelCipher.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                return System.Text.Encoding.UTF8.GetString(plainText);
            }
            catch
            {
                // Bad Base64, a wrong password that breaks the padding check, and a null argument
                // all end here. An empty result can also mean the plaintext itself was empty.
                return string.Empty;
            }
        }
    }
}
