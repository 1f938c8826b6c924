/*
 * Wraps a caller-supplied AES key, and optionally an IV, behind the key interface.
 */
namespace TelriDor.Web.Api.Encryptions
{
    public class AesEncryptionKey : IEncryptionContentKey
    {

        private string key_128Bit = "YOUR_AES_KEY";
        private string IV_128Bit = "YOUR_AES_IV";

        /// <summary>
        /// Keeps the field's initial IV value when only a key is given.
        /// </summary>
        public AesEncryptionKey(string key)
        {
            key_128Bit = key;
         }

        public AesEncryptionKey(string key, string iv)
        {

            key_128Bit = key;

            this.IV_128Bit = iv;
        }

        public string AesIV()
        {
            return IV_128Bit;
        }

        /// <summary>
        /// AES uses a single shared key, so PrivateKey and PublicKey both return the same value.
        /// </summary>
        public string PrivateKey()
        {
            return key_128Bit;
        }

        public string PublicKey()
        {
            return key_128Bit;
        }
    }
}
