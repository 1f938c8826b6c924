/*
 * Base for the open API handlers; it runs each request through a fixed sequence. Invoke_Before
 * checks the envelope fields and the timestamp, loads the app's ApiInfo from ApiInfoCache,
 * decrypts the content into Body, verifies the request signature over Body, and then checks the
 * token. Invoke runs the subclass's Execute, serializes the response, encrypts it when the request
 * was encrypted, and signs it. The order matters because decryption needs the AES key from
 * ApiInfo, and the signature check needs the decrypted Body. Subclasses supply Execute and may
 * override AnalyzeToken and the validation steps, while Invoke_After does nothing by default.
 */
using Galbenia.Web.Api;
using TelriDor;
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Encryptions;
using TelriDor.Web.Api.OpenApiSigners;
using TelriDor.Web.Api.Token;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Config;
using System;
using System.Collections.Generic;
using System.Web;
using JalviTec.Standard.Encrypt;

namespace TelriDor.Web.Api.OpenApi
{
    /// <summary>
    /// Api请求实现基类
    /// </summary>
    public abstract class OpenBaseApi : IOpenApi
    {
        /// <summary>
        /// Chooses a signature checker by the request's SignType.
        /// </summary>
        private ISignerManager signerMgrs;

        /// <summary>
        /// Chooses the content cipher by EncryType. It is used both to decrypt requests and to
        /// encrypt responses.
        /// </summary>
        protected IEncryptionContentManager encrypMgrs;

        /// <summary>
        /// Shared with subclasses, which use it to generate tokens. This class uses it to validate
        /// them.
        /// </summary>
        protected TokenHelper tokenHelper;

        /// <summary>
        /// 执行操作,业务逻辑实现统一接口
        /// </summary>
        /// <param name="apiParameter">请求参数</param>
        /// <returns></returns>
        protected abstract ApiResponse Execute(ApiParameter apiParameter);

        /// <summary>
        /// The constructor is internal, so handler subclasses must live in the same assembly. Each
        /// instance gets its own managers and its own TokenHelper.
        /// </summary>
        internal OpenBaseApi()
        {
            this.encrypMgrs = new DefaultEncryptionContentManager();
            this.tokenHelper = new TokenHelper();
            this.signerMgrs = new DefaultSignerManager();
        }

        /// <summary>
        /// 此方法会在调用Invoke（）方法前执行
        /// </summary>
        /// <param name="apiParameter"></param>
        public virtual void Invoke_Before(ApiParameter apiParameter)
        {
            #region 解析验证处理

            // Must run first, because it sets parameter.ApiInfo, which the decryption and signing
            // steps below read.
            ParsingValidation(apiParameter);

            #endregion

            #region 解析数据 

            //解密数据处理
            if (apiParameter.IsEncry)
            {
                try
                {
                    // Repeats the key check from ParsingValidation, since that method can be
                    // overridden.
                    if (string.IsNullOrWhiteSpace(apiParameter.ApiInfo.AESKey) || string.IsNullOrWhiteSpace(apiParameter.ApiInfo.AESIV))
                    {
                        throw new System.Exception("AES密钥不能为空");
                    }
                    var ise = this.encrypMgrs.Invoker(apiParameter.EncryType);
                    IEncryptionContentKey key = new AesEncryptionKey(apiParameter.ApiInfo.AESKey, apiParameter.ApiInfo.AESIV);
                    apiParameter.Body = ise.Decrypt(apiParameter.Content, key);
                }
                catch (Exception ex)
                {
                    // A decryption failure surfaces as a plain Exception carrying only the
                    // original message.
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                // Unencrypted requests use Content as it is, so Body is always set before the
                // signature check.
                apiParameter.Body = apiParameter.Content;
            }

            #endregion

            #region 签名验证
            // The signature is checked against the decrypted Body, not the transmitted ciphertext.
            ParsedValidation(apiParameter);
            #endregion

            #region token校验
            // This is the last step, and the binding and refresh handlers override it to do
            // nothing.
            AnalyzeToken(apiParameter);
            #endregion
        }

        public virtual ApiResultInfo Invoke(ApiParameter apiParameter)
        {
            #region 执行请求处理

            // A handler that returns null yields an FXIVK0000 response instead of a null one.
            ApiResponse response = Execute(apiParameter) ?? new ApiResponse(ApiCode.FXIVK0000, "Api业务方返回为NULL");
            #endregion

            string responseJson = response.ToResultJsonString();
            #region 组装响应
           
            string sendJson = responseJson; 
            // The response is encrypted with the same cipher type and AES key/IV as the request.
            // An empty JSON string is sent unencrypted.
            if (apiParameter.IsEncry && !string.IsNullOrWhiteSpace(responseJson))
            {
                var ise = this.encrypMgrs.Invoker(apiParameter.EncryType);
                IEncryptionContentKey key = new AesEncryptionKey(apiParameter.ApiInfo.AESKey, apiParameter.ApiInfo.AESIV);
                sendJson = ise.Encrypt(responseJson, key);
            }
            ApiResultInfo info = new ApiResultInfo(response.Code_Str, response.Msg, sendJson);
            // The signature covers the plaintext responseJson even when sendJson is encrypted, so
            // clients verify it after decrypting.
            info.Sign = signResponse(responseJson, apiParameter, info);
            info.IsEncry = apiParameter.IsEncry;
            #endregion
            return info;
        }



        /// <summary>
        /// 签名
        /// </summary>
        private string signResponse(string content, ApiParameter parameter, ApiResultInfo result)
        {
            // Null content yields an empty signature. Otherwise the map holds the appid, the app
            // secret, the content, and the result's signtype and timestamp.
            if (content == null) return string.Empty;
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("appid", parameter.ApiInfo.AppID);
            data.Add("appkey", parameter.ApiInfo.AppSecret);
            data.Add("content", content);
            data.Add("signtype", result.SignType);
            data.Add("timestamp", result.TimeStamp);
            // The algorithm follows the request's SignType. "md5" uses the MD5 signer, and any
            // other value gives an RSA2 signature over UTF-8 with the server private key.
            if (parameter.SignType.ToLowerEquals("md5"))
            {
                return SignUtils.Md5Sign(data, "");
            }
            return SignUtils.RSASignCharSet(data, parameter.ApiInfo.ServerPrivateKey, "", "utf-8", "RSA2");
        }
        /// <summary>
        /// 此方法会在Invoke方法执行之后执行
        /// </summary>
        /// <param name="apiParameter"></param>
        public virtual void Invoke_After(ApiParameter apiParameter)
        {
        }

        /// <summary>
        /// 解析Token
        /// </summary>
        /// <param name="apiParameter"></param>
        protected virtual void AnalyzeToken(ApiParameter apiParameter)
        {
            #region 验证授权
            // A request without a token is refused before any validation call.
            if (string.IsNullOrEmpty(apiParameter.Token))
            {
                throw new Exception("不存在token");
            }
            // The resulting UserID goes into the ASP.NET session under the configured key, so an
            // HttpContext with session state must exist when this runs.
            var logInfo = this.tokenHelper.ValidateToken(apiParameter, false);
            
            HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] = logInfo.UserID;
            SessionManager.SetLoginInfo(logInfo);

            #endregion
        }
          

        /// <summary>
        /// 解析验证处理
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void ParsingValidation(ApiParameter parameter)
        {
            #region  请求数据解析验证

            // The checks run in order, and the first failure throws an ApiException carrying its
            // code.
            if (!string.Equals(parameter.Format, "json", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ApiException(ApiCode.FXAPIX000.ToString(), "参数format仅支持json格式");
            }

            if (string.IsNullOrEmpty(parameter.AppID))
            {
                throw new ApiException(ApiCode.FXAPI0019.ToString(), "AppId 缺失！");
            }

            if (string.IsNullOrEmpty(parameter.MethodName))
            {
                throw new ApiException(ApiCode.FXAPI0010.ToString(), "AppId 缺失！");
            }

            if (string.IsNullOrWhiteSpace(parameter.Charset))
            {
                throw new ApiException(ApiCode.FXAPI0101.ToString(), "缺少参数：Charset");
            }

            if (!string.Equals(parameter.Charset, "utf-8", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ApiException(ApiCode.FXAPIX000.ToString(), "参数Charset仅支持utf-8格式");
            }

            if (string.IsNullOrEmpty(parameter.Version))
            {
                throw new ApiException(ApiCode.FXAPI0008.ToString(), "Version缺失！");
            }

            if (string.IsNullOrEmpty(parameter.SignType))
            {
                throw new ApiException(ApiCode.FXAPI0102.ToString(), "SignType 缺失！");
            }

            if (string.IsNullOrEmpty(parameter.Timestamp))
            {
                throw new ApiException(ApiCode.FXAPI0009.ToString(), "TimeStamp 缺失！");
            }

            DateTime paraTimestamp;

            if (!DateTime.TryParse(parameter.Timestamp, out paraTimestamp))
            {
                throw new ApiException(ApiCode.FXAPI0018.ToString(), "TimeStamp 格式错误！");
            }

            // A timestamp stays valid for five minutes of server local time. One parsed as 10:00
            // passes until 10:05 and fails after that, while future times always pass.
            if (paraTimestamp.AddMinutes(5) < DateTime.Now)
            {
                throw new ApiException(ApiCode.FXAPI0018.ToString(), "请重新发起Api请求,当前参数已失效！");
            }

            if (string.IsNullOrEmpty(parameter.AppID))
            {
                throw new ApiException(ApiCode.FXAPI0019.ToString(), "应用程序ID缺失");
            }

            // AppKey is required only for the methods listed in isCheckAppSecret; other methods
            // may omit it.
            if (string.IsNullOrEmpty(parameter.AppKey) && isCheckAppSecret(parameter.MethodName))
            {
                throw new ApiException(ApiCode.FXAPI0020.ToString(), "应用程序AppSecret缺失");
            }

            
            // The app is looked up by company, account and AppID, and a null result means the
            // AppID is unknown for that account.
            var apiInfo = ApiInfoCache.GetOrUpdate(parameter.CompanyName, parameter.AccountName, parameter.AppID);
            if (apiInfo == null)
            {
                throw new ApiException(ApiCode.FXAPI0003.ToString(), "身份验证失败！错误原因：应用程序ID不匹配");
            }

            // An app whose ApiUseID is 3 additionally needs a positive count from
            // ValidateUseMiniProgram for its database.
            if (apiInfo.ApiUseID == 3 && ApiInfoCache.ValidateUseMiniProgram(apiInfo.DBName) <= 0)
            {
                throw new ApiException(ApiCode.FXAPI0101.ToString(), "小程序使用失败！错误原因：未启用小程序");
            }

            if (isCheckAppSecret(parameter.MethodName) && parameter.AppKey != apiInfo.AppSecret)
            {
                throw new ApiException(ApiCode.FXAPI1004.ToString(), "身份验证失败！错误原因：应用程序密钥AppSecret不匹配");
            }

            // Every app must have an AES key and IV, even when the request itself is unencrypted.
            if (string.IsNullOrWhiteSpace(apiInfo.AESKey) || string.IsNullOrWhiteSpace(apiInfo.AESIV))
            {
                throw new ApiException(ApiCode.FXAPI0105.ToString(), "应用程序APPID中找不到传输所需的AES密钥");
            }

            // ApiInfo is assigned only after every check passes, so the later steps can treat it
            // as non-null.
            parameter.ApiInfo = apiInfo;

            #endregion
        }

        /// <summary>
        /// 解析后验证处理
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void ParsedValidation(ApiParameter parameter)
        {
            #region Sign 签名验证

            // Any exception raised inside, including those raised through ThrowExcption for an
            // empty SignType or Sign, is caught below and raised again as FXAPI0006 with the inner
            // message appended.
            try
            {
                if (string.IsNullOrWhiteSpace(parameter.SignType))
                {
                    ApiCode.FXAPI0102.ThrowExcption("签名方式不能为空");
                }

                if (string.IsNullOrWhiteSpace(parameter.Sign))
                {
                    ApiCode.FXAPI0017.ThrowExcption("sign 签名不能为空!");
                }

                // The signer receives the signature, the decrypted Body and the whole parameter,
                // from which it rebuilds the signed data.
                if (!this.signerMgrs.Invoker(parameter.SignType).CheckSign(parameter.Sign, parameter.Body, parameter))
                {
                    ApiCode.FXAPI0006.ThrowExcption("签名验证失败!");
                }
            }
            catch (Exception ex)
            {
                ApiCode.FXAPI0006.ThrowExcption($"签名验证失败！失败原因:{ex.Message}");
            }

            #endregion

        }

        /// <summary>
        /// 是否检查AppSecret
        /// </summary>
        /// <param name="methodName"></param>
        /// <returns></returns>
        bool isCheckAppSecret(string methodName)
        {
            // The list is rebuilt on each call. A method name that matches one of these entries
            // through ToLowerEquals turns on the AppSecret checks.
            var checkMethodAppSecrets = new List<string>() { "fxapi.apibinding", "fxapi.allocatetoken", "fxapi.refreshtoken" };
            return checkMethodAppSecrets.FindIndex(action => action.ToLowerEquals(methodName)) >= 0;
        }
    }
}
