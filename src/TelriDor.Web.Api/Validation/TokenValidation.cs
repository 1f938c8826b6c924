/*
 * Checks each request's token against the app's stored token and expiry, then recomputes it from
 * AppID, AppSecret and the stored expiry to confirm it was issued by the token endpoints. Binding
 * and token-issuing methods are exempt, and success returns ValidationResult.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Api.Dto;
using JalviTec.Standard.Encrypt.md5;

namespace TelriDor.Web.Api.Validation
{
    public class TokenValidation : IApiValidation
    {
        private bool isBreak(string methodName)
        {
            // These methods are exempt so a client can bind and obtain a token before holding a
            // valid one; matching is done through ToLowerEquals.
            var methods = new string[] { "fxapi.apibinding", "fxapi.allocatetoken", "fxapi.refreshtoken" }.ToList();
            return methods.FindIndex(action => action.ToLowerEquals(methodName)) >= 0;
        }

        public ValidationResult Validate(ApiParameter parameter)
        {
            if (isBreak(parameter.MethodName))
            {
                return ValidationResult.Empty;
            }
            if (String.IsNullOrEmpty(parameter.Token))
            {
                return new ValidationResult(ApiCode.TokenIsEmpty, "Token缺失！");//[170]
            }
            if (parameter.ApiInfo.Token != parameter.Token)
            {
                return new ValidationResult(ApiCode.TokenError, "Token不匹配！");//[171]
            }

            // A null TokenExpireDate makes this lifted comparison false, so such a record passes
            // here and reaches the recomputation with DateTime.MinValue.
            if (parameter.ApiInfo.TokenExpireDate < DateTime.Now)
            {
                return new ValidationResult(ApiCode.TokenExpired, "Token过期！");//[172]
            }
            // The expiry is reformatted with LongDateFormatCN, the formatting the token endpoints
            // hashed, so the check passes only if the stored date survived that round trip
            // exactly.
            var tokenExpireDate = parameter.ApiInfo.TokenExpireDate.GetValueOrDefault().LongDateFormatCN();
            var tokenval =MD5Utils.GetCustomMD5( string.Format("{0}{1}{2}", parameter.ApiInfo.AppID, parameter.ApiInfo.AppSecret, tokenExpireDate));
            if (!parameter.Token.Equals(tokenval))
            {
                return new ValidationResult(ApiCode.TokenError, "验证Token不匹配！");//[173]
            }
            return ValidationResult.Empty;
        }
    }
}
