/*
 * Adapts AESUtils to the content-encryption interface under the name "AES". Both directions take
 * the IV from the key object; encryption uses its PublicKey and decryption uses its PrivateKey.
 */
using TelriDor.Common.Encrypt.AES;

namespace TelriDor.Web.Api.Encryptions
{
    /// <summary>
    /// AES内容加解密，密钥和向量取自IEncryptionContentKey
    /// </summary>
    public class AesEncryption : IEncryptionContent
    {
        public string Name()
        {
            return "AES";
        }

        public string Decrypt(string source, IEncryptionContentKey Key)
        {
            return AESUtils.Descrypt(source, Key.PrivateKey(), Key.AesIV());
        }

        public string Encrypt(string source, IEncryptionContentKey Key)
        {
            return AESUtils.Encrypt(source, Key.PublicKey(), Key.AesIV());
        }
    }
}
