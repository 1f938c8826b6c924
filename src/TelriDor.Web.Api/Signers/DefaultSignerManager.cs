/*
 * Chooses the signer that checks a request's signature, building a lookup key from SignType with a
 * "yun_" prefix added when IsSaas equals 999. Each call creates a new signer instance, and any key
 * that is empty or matches no case is reported through ThrowExcption with SignTypeIsError.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Exceptions;

namespace TelriDor.Web.Api.Signers
{
    public class DefaultSignerManager : ISignerManager
    {
        public DefaultSignerManager() { }

        /// <summary>
        /// 签名器调用方
        /// </summary>
        /// <param name="apiParams"></param>
        /// <returns></returns>
        public ISigner Invoker(ApiParameter apiParams)
        {
            // Example: IsSaas 999 with SignType "RSA2" gives "yun_RSA2", which lowers to
            // "yun_rsa2" and selects RSASignerYun; SignType "MD5" with any other IsSaas selects
            // MD5Signer.
            var signerType = (apiParams.IsSaas == 999 ? "yun_" : "") + apiParams.SignType;
            // With the prefix applied the key is never blank, so "yun_" plus an empty SignType
            // reaches the switch and is caught by the null check below instead.
            if (string.IsNullOrWhiteSpace(signerType))
                ApiCodeExceptionExtensions.ThrowExcption(ApiCode.SignTypeIsError, "不支持的签名方式");
            ISigner s = null;
            switch (signerType.ToLower())
            {
                case "md5":
                    s = new MD5Signer();
                    break;
                case "rsa2":
                    s = new RSASigner();
                    break;
                case "yun_rsa2":
                    s = new RSASignerYun();
                    break;
            }

            if (s == null)
            {
                ApiCodeExceptionExtensions.ThrowExcption(ApiCode.SignTypeIsError, "不支持的签名方式");
            }
            return s;
        }
    }
}
