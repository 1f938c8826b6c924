/*
 * Extension helpers that turn an ApiCode into an ApiException, using the enum's numeric value as
 * Code and its name as Code_Str.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Exceptions
{
    public static class ApiCodeExceptionExtensions
    {
        public static void ThrowExcption(this ApiCode apiCode, string msg)
        {
            throw new ApiException((int)apiCode, apiCode.ToString(),msg);
        }
        public static ApiException Excption(this ApiCode apiCode, string msg)
        {
            return new ApiException((int)apiCode, apiCode.ToString(), msg);
        }

        /// <summary>
        /// This overload does not throw: it overwrites Code, Code_Str and Msg on the given
        /// exception and returns that same instance.
        /// </summary>
        public static ApiException ThrowExcption(this ApiException ex, ApiCode apiCode, string msg)
        {
            ex.Code = (int)apiCode;
            ex.Code_Str = apiCode.ToString();
            ex.Msg = msg;
            return ex;
        }
    }
}
