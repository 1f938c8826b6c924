// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// the named values of a request or a signature, kept as text; a value of null is not kept.
using System.Collections.Generic;

namespace JalviTec.Standard.Encrypt
{
    public class ApiDictionary : Dictionary<string, string>
    {
        public void Add(string key, object value)
        {
            if (value != null)
                base[key] = value.ToString();
        }

        /// <summary>
        /// Signs the dictionary's sign text (SignUtils.GetSignContent) with the private key.
        /// </summary>
        public string ToRsaSign(string privateKeyBase64, string excludeKey, string charset, string signType)
        {
            return RSAUtils.Sign(SignUtils.GetSignContent(this, excludeKey), privateKeyBase64, charset, signType == "RSA2" ? "SHA256" : "SHA1");
        }
    }
}
