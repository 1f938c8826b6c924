using System;
using System.Security.Cryptography;
using System.Text;
using Galbenia.Configuration;

namespace TelriDor.Web.FrameWorks.Utils
{
    /// <summary>
    /// The ERP's own RSA key pair, over which the login centre hands the ERP a login's encrypted
    /// input (ssologin, the third-party binding): RSAEncrypt with its public half, RSADecrypt with its
    /// private key, the setting TelriDor.RSA.PrivateKey (PKCS#8, Base64). The key is not part of the
    /// project: without the setting both throw a CryptographicException.
    /// </summary>
    public static class RSAUtils
    {
        private static RSA Key()
        {
            var rsa = RSA.Create();
            rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(AppSettings.GetString("TelriDor.RSA.PrivateKey", "")), out _);
            return rsa;
        }

        public static string RSAEncrypt(string content)
        {
            using (var rsa = Key())
            {
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(content), RSAEncryptionPadding.Pkcs1));
            }
        }

        public static string RSADecrypt(string content)
        {
            using (var rsa = Key())
            {
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(content), RSAEncryptionPadding.Pkcs1));
            }
        }
    }
}
