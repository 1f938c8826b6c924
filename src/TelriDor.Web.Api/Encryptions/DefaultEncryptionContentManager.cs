/*
 * Picks the content cipher by name. "AES" in any letter case and with surrounding spaces gives
 * AesEncryption, and every other name gives the pass-through NullEcryptionContent.
 */
using System;


namespace TelriDor.Web.Api.Encryptions
{
    public class DefaultEncryptionContentManager : IEncryptionContentManager
    {

        public IEncryptionContent Invoker(string encryType)
        {
            string encry = encryType.ToUpper().Trim();

            switch (encry)
            {
                case "AES":
                    return new AesEncryption();
                
                default:
                    return  new NullEcryptionContent();
                    
            }

        }
    }
}
