/*
 * Checks the caller's AppID against the app info cache and attaches the matching record to the
 * parameter. For the binding and token methods it also requires AppKey, clears the cache before
 * the lookup and compares AppKey with the stored AppSecret. Every method needs an AES key and IV
 * in the record.
 */
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Dto;
using System.Collections.Generic;

namespace TelriDor.Web.Api.Validation
{
    /// <summary>
    /// 应用ID检验
    /// </summary>
    public class AppidValidation : IApiValidation
    {
        private bool isCheckAppSecret(string methodName)
        {
            var noNeedCheck = new List<string> { "fxapi.apibinding", "fxapi.allocatetoken", "fxapi.refreshtoken" };
            // True only when the method name matches one of the three entries; these are the
            // methods whose AppKey is required and compared.
            return (noNeedCheck.FindIndex(action => action.ToLowerEquals(methodName)) >= 0);
        }

        public ValidationResult Validate(ApiParameter parameter)
        {
            if (string.IsNullOrEmpty(parameter.AppID))
                return new ValidationResult(ApiCode.AppIdIsEmpty, "应用程序ID缺失！");
            if (string.IsNullOrEmpty(parameter.AppKey) && isCheckAppSecret(parameter.MethodName))
                return new ValidationResult(ApiCode.AppSecretIsEmpty, "应用程序AppSecret缺失！");
            return ValidateSecretKey(parameter);
        }

        private ValidationResult ValidateSecretKey(ApiParameter parameter)
        {
            if (isCheckAppSecret(parameter.MethodName))
            {
                ApiInfoItemsCache.Clear();
            }
            var rstAppId = ApiInfoItemsCache.GetOrUpdate(parameter.AppID);
            if (rstAppId == null)
                return new ValidationResult(ApiCode.AppIdError, "身份验证失败！错误原因：应用程序ID不匹配");

            if (isCheckAppSecret(parameter.MethodName) && parameter.AppKey != rstAppId.AppSecret)
                return new ValidationResult(ApiCode.AppSecretError, "身份验证失败！错误原因：应用程序密钥AppSecret不匹配");

            if (string.IsNullOrWhiteSpace(rstAppId.AESKey) || string.IsNullOrWhiteSpace(rstAppId.AESIV))
                return new ValidationResult(ApiCode.AESKey_Error, "应用程序APPID中找不到传输所需的AES密钥！");

            // Later steps read the matched record from ApiInfo, and it is set only when every
            // check passes.
            parameter.ApiInfo = rstAppId;
            return new ValidationResult(ApiCode.SUCCESS, string.Empty);
        }
    }
}
