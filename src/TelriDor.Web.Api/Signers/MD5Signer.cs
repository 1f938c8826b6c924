/*
 * Signs content by MD5-hashing its UTF-8 bytes into hex, and checks a signature by recomputing it
 * and comparing without regard to case.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Signers
{
    /// <summary>
    /// MD5签名: the upper-case hex MD5 of the content's UTF-8 bytes, as SignInterceptor signs the responses.
    /// </summary>
    public class MD5Signer : Signer
    {
        public override string Sign(string content, ApiParameter parameter)
        {
            // BitConverter yields pairs such as "0A-FF"; removing the dashes leaves 32 hex
            // characters. Null content is hashed as an empty string.
            return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(content ?? string.Empty))).Replace("-", string.Empty);
        }

        public override string SignerName()
        {
            return "MD5";
        }

        public override string SignerVersion()
        {
            return "2.0";
        }

        public override bool CheckSign(string sign, string content, ApiParameter parameter)
        {
            // Comparison ignores case, so a lower-case hex signature matches the upper-case one
            // computed here.
            return string.Equals(sign, Sign(content, parameter), StringComparison.OrdinalIgnoreCase);
        }
    }
}
