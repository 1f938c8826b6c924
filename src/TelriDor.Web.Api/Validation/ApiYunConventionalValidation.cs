/*
 * Checks the common request fields in a fixed order and returns the first failure. Format must be
 * json, AppID and MethodName must be present, Charset must be present and utf-8, Version and
 * SignType must be present, and Timestamp must be a parsable time no more than five minutes old.
 * ValidationResult.Empty is returned when every check passes.
 */
using TelriDor.Web.Api.Dto;
using System;

namespace TelriDor.Web.Api.Validation
{
    /// <summary>
    /// 常规验证
    /// </summary>
    public class ApiYunConventionalValidation : IApiValidation
    {
        public ValidationResult Validate(ApiParameter parameter)
        {
            //公共参数Format只支持JSON格式
            if (!string.Equals(parameter.Format, "json", StringComparison.InvariantCultureIgnoreCase))
                return new ValidationResult(ApiCode.Format_Error, "参数format仅支持json格式");

            //合作标识AppId必须
            if (string.IsNullOrEmpty(parameter.AppID))
                return new ValidationResult(ApiCode.AppIdIsEmpty, "AppId 缺失！");

            //接口方法MethodName必须
            if (string.IsNullOrEmpty(parameter.MethodName))
                return new ValidationResult(ApiCode.ApiMethodIsEmpty, "MethodName 缺失！");
            //编码格式Charset 必须

            if (string.IsNullOrWhiteSpace(parameter.Charset))
            {
                return new ValidationResult(ApiCode.ArgsError, $"缺少参数：{nameof(parameter.Charset)}");
            }
            // Case is ignored but spelling is not: "UTF-8" passes and "utf8" fails.
            if (!string.Equals(parameter.Charset, "utf-8", StringComparison.InvariantCultureIgnoreCase))
                return new ValidationResult(ApiCode.Format_Error, "参数Charset仅支持utf-8格式");

            //调用版本Version必须
            if (string.IsNullOrEmpty(parameter.Version))
                return new ValidationResult(ApiCode.VersionIsEmpty, "Version缺失！");
            //签名类型SignType必须
            if (string.IsNullOrEmpty(parameter.SignType))
                return new ValidationResult(ApiCode.SignTypeIsError, "SignType 缺失！");

            //请求时间戳Timestamp必须
            if (string.IsNullOrEmpty(parameter.Timestamp))
                return new ValidationResult(ApiCode.TimeStampIsEmpty, "TimeStamp 缺失！");
            //格式必须是 时间类型
            if (!DateTime.TryParse(parameter.Timestamp, out DateTime time))
                return new ValidationResult(ApiCode.TimeStampFormatError, "TimeStamp 格式错误！");
            //参数5分钟有效
            if (time.AddMinutes(5) < DateTime.Now)
                return new ValidationResult(ApiCode.TimeStampFormatError, "请重新发起Api请求,当前时间已过期！");

            // Reached only when all checks pass. A timestamp four minutes old, or one ahead of the
            // server clock, gets here. One six minutes old returns TimeStampFormatError, the same
            // code an unparsable value gets.
            return ValidationResult.Empty;
        }
    }
}
