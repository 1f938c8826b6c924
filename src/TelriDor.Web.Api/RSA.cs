/*
 * Encrypts and decrypts text with an RSA key given as a Base64 CSP blob. The text is turned into
 * UTF-16 bytes, PKCS#1 v1.5 padding is used and the ciphertext is Base64. A blank key returns the
 * input unchanged.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace TelriDor.Web.Api
{
    public class RSA
    {
        public static string Encrypt(string clientpublickey, string source)
        {
            #region original

            if (string.IsNullOrWhiteSpace(clientpublickey))
            {
                return source;
            }
            using (RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider())
            {
                Rsa.ImportCspBlob(Convert.FromBase64String(clientpublickey));
                // PKCS#1 v1.5 limits the input to the key size minus 11 bytes: with a 2048-bit key
                // that is 245 bytes, which is 122 UTF-16 characters.
                return Convert.ToBase64String(Rsa.Encrypt(new UnicodeEncoding().GetBytes(source), false));
            }
            #endregion
        }
        public static string Dncrypt(string serverprivatekey ,string source)
        {
            #region original

            if (string.IsNullOrWhiteSpace(serverprivatekey))
            {
                return source;
            }
            using (RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider())
            {
                Rsa.ImportCspBlob(Convert.FromBase64String(serverprivatekey));
                // The source must be Base64 ciphertext made with the public key that matches this
                // private key.
                var p = Rsa.Decrypt(Convert.FromBase64String(source), false);
                return new UnicodeEncoding().GetString(p);
            }


            #endregion
        }

    }
}
