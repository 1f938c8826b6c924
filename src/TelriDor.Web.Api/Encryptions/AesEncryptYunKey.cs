/*
 * Supplies fixed AES key and IV strings. PrivateKey and PublicKey return the same key literal.
 */
namespace TelriDor.Web.Api.Encryptions
{
    public class AesEncryptYunKey : IEncryptionContentKey
    {


        public string AesIV()
        {
            return "YOUR_AES_IV"; 
        }

 
        public string PrivateKey()
        {
            return "YOUR_AES_KEY";
        }

    
        public string PublicKey()
        {
            return "YOUR_AES_KEY";
        }
    }
}
