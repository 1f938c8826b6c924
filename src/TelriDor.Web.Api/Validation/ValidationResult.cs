/*
 * Holds the outcome of one validation step as an ApiCode and a message. Empty is the shared
 * success instance, and IsFailed reports whether a result carries any code other than SUCCESS.
 */
using TelriDor.Web.Api.Dto;
using System;

namespace TelriDor.Web.Api.Validation
{
    [Serializable]
    public class ValidationResult
    {
        private ValidationResult() : this(ApiCode.SUCCESS, "")
        {
        }

        public ValidationResult(ApiCode code, string message = "")
        {
            Code = code;
            Message = message;
        }

        /// <summary>
        /// One shared instance is safe to hand out because both properties have private setters.
        /// </summary>
        public static readonly ValidationResult Empty = new ValidationResult();
        /// <summary>
        /// 错误代码
        /// </summary>
        public ApiCode Code { get; private set; }

        public string Message { get; private set; }
    }




    [Serializable]
    public static class ValidationResultExtension
    {
        public static bool IsFailed(this ValidationResult v)
        {
            // A null result counts as not failed.
            return v != null && v.Code != ApiCode.SUCCESS;
        }
    }
}
