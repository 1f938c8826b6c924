/*
 * Defines the code, message and payload returned to the client. Extensions convert it to an
 * ExecuteResult, test it for success and serialize only its payload to JSON.
 */
using System;

namespace TelriDor.VelraLia.Dto
{
    /// <summary>
    /// 请求返回值
    /// </summary>
    [Serializable]
    public class ApiResponse
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public ApiCode Code { get; set; }
        /// <summary>
        /// 返回信息
        /// </summary>
        public string Msg { get; set; } = string.Empty;
        /// <summary>
        /// 返回数据
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// A string result binds to this overload rather than the object one; both store it in
        /// Result unchanged.
        /// </summary>
        public ApiResponse(ApiCode code, string msg, string result)
        {
            this.Code = code;
            this.Msg = msg;
            this.Result = result;
        }

        public ApiResponse(ApiCode code, string msg, object result)
        {
            this.Code = code;
            this.Msg = msg;
            this.Result = result;
        }

        /// <summary>
        /// Leaves Result null, so ToResultJsonString returns an empty string for such a response.
        /// </summary>
        public ApiResponse(ApiCode code, string msg)
        {
            this.Code = code;
            this.Msg = msg;
        }
    }

    public static class ApiResponseExtension
    {
        /// <summary>
        /// 构建为ExecuteResult对象
        /// </summary>
        /// <returns></returns>
        public static ExecuteResult ToExecuteResult(this ApiResponse response)
        {
            return new ExecuteResult(response.Code, response.Msg, response.Result);
        }

        /// <summary>
        /// 前端请求是否成功
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool IsSuccess(this ApiResponse response)
        {
            // A null response counts as failure, and so does any code other than ApiCode.Success.
            return response != null && response.Code == ApiCode.Success ? true : false;
        }

        /// <summary>
        /// 输出结果的json字符串
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static string ToResultJsonString(this ApiResponse response)
        {
            // Serializes Result alone, not Code or Msg; a null response or null Result gives an
            // empty string rather than the JSON text null.
            if (response != null && response.Result != null)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(response.Result);
            }
            return string.Empty;
        }
    }
}
