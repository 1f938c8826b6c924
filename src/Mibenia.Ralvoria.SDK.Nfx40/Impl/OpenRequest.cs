/*
 * Sends a verification code to a mobile number through the open endpoint, signing the call with
 * only the app key and secret. The same code is later passed to AccountRequest.Register.
 */
using Mibenia.Ralvoria.SDK.Nfx40.Common.Http;
using System;

namespace Mibenia.Ralvoria.SDK.Nfx40.Impl
{
    /// <summary>
    /// 注册请求
    /// </summary>
    public sealed class OpenRequest : BaseRequest, IOpenRequest
    {
        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="mobileNum">手机号码</param>
        /// <returns>成功与否</returns>
        public bool SendValidCode(string apiHost, string appKey, string appSecret, string mobileNum)
        {
            try
            {
                // The server expects the number under the field name Account, not MobileNum.
                var para = new
                {
                    Account = mobileNum
                };
                string url = $"{apiHost.Trim('/')}/Api/Open/SendVCode";
                // No token is passed, since the caller has no account yet at this stage.
                var resp = RequestMethod.HttpPost(url, GetHeaderDic(appKey, appSecret), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseEntity<bool>>(resp);
                // The call is treated as sent only when the code is OK and data is true; anything
                // else throws with the server's msg.
                if (result != null && result.code == System.Net.HttpStatusCode.OK && result.data)
                    return true;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch(Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
    }
}
