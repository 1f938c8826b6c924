/*
 * Runs the same ordered checks on the common request fields as the Yun version and differs only in
 * the expiry message. Format must be json, AppID and MethodName present, Charset utf-8, Version
 * and SignType present, and Timestamp parsable and at most five minutes old. The first failing
 * check returns its result.
 */
using TelriDor.Web.Api.Dto;
using System;


namespace TelriDor.Web.Api.Validation
{
    /// <summary>
    /// 常规验证
    /// </summary>
    public class ConventionalValidation : IApiValidation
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
                // A whitespace-only value counts as missing and gives ArgsError naming Charset;
                // any other value must equal utf-8, ignoring case.
                return new ValidationResult(ApiCode.ArgsError, $"缺少参数：{nameof(parameter.Charset)}");
            }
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
                return new ValidationResult(ApiCode.TimeStampFormatError, "请重新发起Api请求,当前参数已失效！");

            // Reached only when all checks pass. Timestamp is parsed with the current culture and
            // compared with local time, so a value five minutes and one second old fails while a
            // future one passes.
            return ValidationResult.Empty;
        }
    }
}
