/*
 * Pass-through cipher used as the fallback by DefaultEncryptionContentManager. Encrypt and Decrypt
 * return the source unchanged and ignore the key, and Name returns an empty string.
 */
namespace TelriDor.Web.Api.Encryptions
{
    /// <summary>
    /// 空加密
    /// </summary>
    public class NullEcryptionContent : IEncryptionContent
    {
        public string Decrypt(string source, IEncryptionContentKey Key)
        {
            return source;
        }

        public string Encrypt(string source, IEncryptionContentKey Key)
        {
            
            return source;
        }

        public string Name()
        {

            return "";
        }
    }
}
