// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// the text a signature covers (the non-empty values in key order, "key=value" joined by "&") and its check.
using System.Collections.Generic;
using System.Linq;

namespace JalviTec.Standard.Encrypt
{
    public static class SignUtils
    {
        public static string GetSignContent(IDictionary<string, string> items, string excludeKey)
        {
            return string.Join("&", items
                .Where(item => !string.IsNullOrEmpty(item.Key) && !string.IsNullOrEmpty(item.Value) && item.Key != excludeKey)
                .OrderBy(item => item.Key, System.StringComparer.Ordinal)
                .Select(item => item.Key + "=" + item.Value));
        }

        public static bool RSACheckContent(string contentItems, string sign, string publicKey, string charset, string signType)
        {
            return RSAUtils.VerifyData(contentItems, sign, publicKey, signType == "RSA2" ? "SHA256" : "SHA1", charset);
        }

        /// <summary>
        /// Checks the signature of the items' text followed by the app secret.
        /// </summary>
        public static bool RSACheckContent(IDictionary<string, string> items, string sign, string publicKey, string appSecret, string charset, string signType)
        {
            return RSACheckContent(GetSignContent(items, string.Empty) + appSecret, sign, publicKey, charset, signType);
        }
    }
}
