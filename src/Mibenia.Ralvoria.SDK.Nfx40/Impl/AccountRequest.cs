/*
 * Wraps the account endpoints of the remote service: registering an account, obtaining a login
 * token, and fetching temporary cloud-storage credentials. Every method follows the same path. It
 * builds a URL from the host, gets signed headers from BaseRequest.GetHeaderDic, sends the call
 * through RequestMethod, and deserializes the reply into a ResponseEntity envelope. It returns the
 * envelope's data only when its code is HttpStatusCode.OK. The token methods pass the token into
 * the headers, while Register and BuildToken send only the app signature. Any failure surfaces as
 * a thrown Exception rather than a false or null result.
 */
using Mibenia.Ralvoria.SDK.Nfx40.Common.Http;
using Mibenia.Ralvoria.SDK.Nfx40.Model;
using Newtonsoft.Json;
using System;

namespace Mibenia.Ralvoria.SDK.Nfx40.Impl
{
    /// <summary>
    /// 账号请求实现
    /// </summary>
    public sealed class AccountRequest : BaseRequest, IAccountRequest
    {
        /// <summary>
        /// 注册账号
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="mobileNum">手机号码</param>
        /// <param name="chkCode">验证码</param>
        /// <param name="pwd">密码</param>
        /// <returns>成功与否</returns>
        public bool Register(string apiHost, string appKey, string appSecret, string mobileNum, string chkCode, string pwd)
        {
            // Everything inside the try, including the "请求失败" exceptions thrown here, is caught
            // below and rethrown with a prefix, so a blank reply reaches the caller as
            // "调用接口发生异常，请求失败". Only the message text is carried over.
            try
            {
                var para = new
                {
                    MobileNum = mobileNum,
                    Password = pwd,
                    ChkCode = chkCode
                };
                string url = $"{apiHost.Trim('/')}/v1.1/GfxAccount/Register";
                // No token is passed, so the headers carry only the app signature fields and no
                // Authorization entry.
                var resp = RequestMethod.HttpPost(url, GetHeaderDic(appKey, appSecret), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<bool>>(resp);
                // Success needs both an OK envelope code and a true data value, so an OK reply
                // whose data is false still ends in an exception.
                if (result != null && result.code == System.Net.HttpStatusCode.OK && result.data)
                    return true;
                // A null envelope, for example from a reply of "null", falls back to the generic
                // failure text; otherwise the server's own msg becomes the exception message.
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
        /// <summary>
        /// 获取当前用户凭证
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="loginName">登录账号</param>
        /// <param name="pwd">密码</param>
        /// <returns>获取验证Token响应参数</returns>
        public TokenRespParam BuildToken(string apiHost, string appKey, string appSecret, string loginName, string pwd)
        {
            try
            {
                var para = new
                {
                    LoginName = loginName,
                    Password = pwd
                };
                string url = $"{apiHost.Trim('/')}/Api/Auth/BuildToken";
                // The credentials go through HttpGet rather than HttpPost, with the anonymous
                // object handed to RequestMethod to attach to the request.
                var resp = RequestMethod.HttpGet(url, GetHeaderDic(appKey, appSecret), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<TokenRespParam>>(resp);
                // Data is returned exactly as deserialized, so an OK reply without a data body
                // yields null to the caller rather than an exception.
                if (result != null && result.code == System.Net.HttpStatusCode.OK)
                    return result.data;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }

        /// <summary>
        /// 获取当前账户所属主机的阿里云临时凭证
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <returns>阿里云临时凭证</returns>
        public OssSTSResqParam GetHostSTS(string apiHost, string appKey, string appSecret, string token)
        {
            try
            {
                string url = $"{apiHost.Trim('/')}/v1.1/GfxAccount/GetHostSTS";
                // Passing the token makes GetHeaderDic add an "Authorization: Bearer <token>"
                // header. This endpoint takes no other parameters.
                var resp = RequestMethod.HttpGet(url, GetHeaderDic(appKey, appSecret, token));
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<OssSTSResqParam>>(resp);
                if (result != null && result.code == System.Net.HttpStatusCode.OK)
                    return result.data;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
        /// <summary>
        /// 获取当前账号的阿里云临时凭证
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <returns>阿里云临时凭证</returns>
        public OssSTSResqParam GetOssSTS(string apiHost, string appKey, string appSecret, string token)
        {
            try
            {
                // Identical to GetHostSTS except for the endpoint path. Both deserialize into the
                // same OssSTSResqParam shape.
                string url = $"{apiHost.Trim('/')}/v1.1/GfxAccount/GetOssSTS";
                var resp = RequestMethod.HttpGet(url, GetHeaderDic(appKey, appSecret, token));
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<OssSTSResqParam>>(resp);
                if (result != null && result.code == System.Net.HttpStatusCode.OK)
                    return result.data;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
    }
}
