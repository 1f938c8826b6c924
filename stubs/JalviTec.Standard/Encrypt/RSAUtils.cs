// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// RSA over .NET's RSA, keys as Base64 SubjectPublicKeyInfo, PKCS#1 v1.5 padding and signatures.
using System;
using System.Security.Cryptography;
using System.Text;

namespace JalviTec.Standard.Encrypt
{
    public static class RSAUtils
    {
        /// <summary>
        /// Encrypts content with the public key and gives it as Base64; on a bad key, empty text unless throwOnError.
        /// </summary>
        public static string RSAEncrypt(string content, string publicKeyBase64, string charset = "utf-8", bool throwOnError = true)
        {
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyBase64), out _);
                    return Convert.ToBase64String(rsa.Encrypt(Encoding.GetEncoding(charset).GetBytes(content), RSAEncryptionPadding.Pkcs1));
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Signs data with the private key (Base64 PKCS#8) and gives the signature as Base64.
        /// </summary>
        public static string Sign(string data, string privateKeyBase64, string charset, string hashAlgorithm)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKeyBase64), out _);
                return Convert.ToBase64String(rsa.SignData(Encoding.GetEncoding(charset).GetBytes(data ?? string.Empty),
                    new HashAlgorithmName(hashAlgorithm), RSASignaturePadding.Pkcs1));
            }
        }

        public static bool Verify(string data, string sign, string publicKeyBase64, TelriDor.Common.Encrypt.RSA.RSAType type = TelriDor.Common.Encrypt.RSA.RSAType.RSA2)
        {
            return VerifyData(data, sign, publicKeyBase64, type == TelriDor.Common.Encrypt.RSA.RSAType.RSA2 ? "SHA256" : "SHA1", "utf-8");
        }

        /// <summary>
        /// True only when sign is the signature of data under the public key; any bad input gives false.
        /// </summary>
        public static bool VerifyData(string data, string sign, string publicKeyBase64, string hashAlgorithm, string charset)
        {
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyBase64), out _);
                    return rsa.VerifyData(Encoding.GetEncoding(charset).GetBytes(data ?? string.Empty), Convert.FromBase64String(sign ?? string.Empty),
                        new HashAlgorithmName(hashAlgorithm.ToUpperInvariant()), RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
