/*
 * Holds the code, message and data from an invoked service method, built from an ApiResponse or
 * passed to interceptors after invocation.
 */
using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Dto
{
    /// <summary>
    /// 处理被调用的服务方法之后返回的结果
    /// </summary>
    public class ExecuteResult
    {
        /// <summary>
        /// 被调用的服务方法返回的结果码
        /// </summary>
        public ApiCode ResCode { get; set; }

        /// <summary>
        /// 被调用服务方法   返回的结果消息
        /// </summary>
        public string ResMessage { get; set; } = string.Empty;

        /// <summary>
        /// 被调用服务方法执行后的结果
        /// </summary>
        public object ResData { get; set; }

        /// <summary>
        /// Leaves ResCode at the enum's zero value, ResMessage empty and ResData null.
        /// </summary>
        public ExecuteResult()
        {

        }
        /// <summary>
        /// msg defaults to an empty string, so ResMessage is null only if null is passed.
        /// </summary>
        public ExecuteResult(ApiCode resCode, string msg = "")
        {
            ResCode = resCode;
            ResMessage = msg;
        }

        public ExecuteResult(ApiCode resCode, string msg, object resdata)
        {
            ResCode = resCode;
            ResMessage = msg;
            ResData = resdata;
        }
    }
}
