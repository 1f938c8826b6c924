using System;
using TelriDor.Common.Encrypt.AES;

namespace TelriDor.Web.Api.Dto
{
    /// <summary>
    /// 被调用的服务方法执行之后返回的结果；Code_Str是结果信息的Code，Code是其数值
    /// </summary>
    [Serializable]
    public class ExecuteResult : ApiResultInfo
    {
        public new int Code { get; set; }

        public string Code_Str
        {
            get { return base.Code; }
            set { base.Code = value; }
        }

        public object Result { get; set; }

        public string AESKey { get; set; }

        public ExecuteResult(ApiCode code, string msg) : base(code.ToString(), msg)
        {
            Code = (int)code;
        }

        /// <summary>
        /// The new key goes back wrapped with the client's RSA public key and the data AES-encrypted
        /// with it when the request is encrypted, as ApiInvoker does; otherwise both go in plain text.
        /// </summary>
        public ExecuteResult(ApiCode code, string msg, string aesKey, ApiParameter apiParameter, string data) : this(code, msg)
        {
            AESKey = apiParameter.IsEncry ? RSA.Encrypt(apiParameter.ApiInfo.ClientPublicKey, aesKey) : aesKey;
            Result = apiParameter.IsEncry ? AESUtils.Encrypt(data, aesKey) : data;
        }

        public ExecuteResult(string code_Str, int code, string msg, object result) : base(code_Str, msg)
        {
            Code = code;
            Result = result;
        }
    }
}
