using JalviTec.Standard.Encrypt;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Signers
{
    /// <summary>
    /// RSA2 (SHA256) 签名: the server signs with its private key, the client's signature is checked with the client's public key.
    /// </summary>
    public class RSASigner : Signer
    {
        public override string Sign(string content, ApiParameter parameter)
        {
            return RSAUtils.Sign(content, parameter.ApiInfo.ServerPrivateKey, "utf-8", "SHA256");
        }

        public override string SignerName()
        {
            return "RSA2";
        }

        public override string SignerVersion()
        {
            return "2.0";
        }

        public override bool CheckSign(string sign, string content, ApiParameter parameter)
        {
            return RSAUtils.VerifyData(content, sign, parameter.ApiInfo.ClientPublicKey, "SHA256", "utf-8");
        }
    }
}
