/*
 * Signer that accepts every signature and produces none: CheckSign always returns true, Sign
 * returns an empty string, and it reports an empty name with version "2.0".
 */
using TelriDor.Web.Api.Dto;


namespace TelriDor.Web.Api.Signers
{
    public class NullSigner : ISigner
    {
        public bool CheckSign(string sign, string content, ApiParameter parameter)
        {
            return true;
        }

        public string Sign(string content, ApiParameter parameter)
        {
            return string.Empty;
        }

      
        public string SignerName()
        {
            return "";
        }

        public string SignerVersion()
        {
            return "2.0";
        }
    }
}
