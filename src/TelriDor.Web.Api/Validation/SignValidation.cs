/*
 * Checks a request signature: SignType and Sign must not be blank, and then the signer that the
 * manager picks for the parameter verifies Sign against Body. Any exception in these steps becomes
 * a SignValidateFailed result with the exception's message, so Validate returns a result instead
 * of throwing.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Exceptions;
using TelriDor.Web.Api.Signers;
using System;

namespace TelriDor.Web.Api.Validation
{
    /// <summary>
    /// 签名验证
    /// </summary>
    public class SignValidation : IApiValidation
    {
        /// <summary>
        /// 签名管理者
        /// </summary>
        ISignerManager signerMgrs;

        public SignValidation()
        {
            signerMgrs = new DefaultSignerManager();
        }

        public ValidationResult Validate(ApiParameter parameter)
        {
            try
            {
                //sign验证
                if (string.IsNullOrWhiteSpace(parameter.SignType))
                {
                    // If this throws, the catch below reports SignValidateFailed with this text
                    // instead of SignTypeIsError.
                    ApiCodeExceptionExtensions.ThrowExcption(ApiCode.SignTypeIsError, "签名方式不能为空");
                }
                if (string.IsNullOrWhiteSpace(parameter.Sign))
                {
                    ApiCodeExceptionExtensions.ThrowExcption(ApiCode.SignIsEmpty, "sign 签名不能为空!");
                }
                if (!signerMgrs.Invoker(parameter).CheckSign(parameter.Sign, parameter.Body, parameter))
                {
                    return new ValidationResult(ApiCode.SignValidateFailed, "签名验证失败！");
                }
            }
            catch (Exception ex)
            {
                return new ValidationResult(ApiCode.SignValidateFailed, $"签名验证失败！失败原因:{ex.Message}");
            }

            return ValidationResult.Empty;
        }
    }
}
