/*
 * Holds a status code and a message, where the strings "SUCCESS", "FAILURE" and "ERROR" mark the
 * outcome. The setter methods always overwrite both fields together. The Is methods compare the
 * code by exact, case-sensitive string equality.
 */
using System;

#nullable disable
namespace GartaDor.SDK
{
    /// <summary>
    /// 通信返回结果定义
    /// </summary>
    [Serializable]
    public class ApiResultInfo : IApiResultInfo
    {
        /// <summary>
        /// A new instance counts as a success with an empty message until one of the setters
        /// changes it.
        /// </summary>
        public string Code { get; set; } = "SUCCESS";
        public string Msg { get; set; } = "";

        public ApiResultInfo()
        {
        }

        public ApiResultInfo(string code, string msg)
        {
            this.Code = code;
            this.Msg = msg;
        }

        public virtual void Success(string msg)
        {
            this.Code = "SUCCESS";
            this.Msg = msg;
        }

        public void Failure(string msg)
        {
            this.Code = "FAILURE";
            this.Msg = msg;
        }

        public void Error(string msg)
        {
            this.Code = "ERROR";
            this.Msg = msg;
        }

        /// <summary>
        /// Info accepts any code. For a code outside the three known strings, such as "success" in
        /// lower case, IsSuccess, IsFailure and IsError all return false.
        /// </summary>
        public void Info(string code, string msg)
        {
            this.Code = code;
            this.Msg = msg;
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        /// <returns>返回是否成功</returns>
        public virtual bool IsSuccess()
        {
            return this.Code == "SUCCESS";
        }

        /// <summary>
        /// 是否失败
        /// </summary>
        /// <returns>返回是否失败</returns>
        public bool IsFailure()
        {
            return this.Code == "FAILURE";
        }

        /// <summary>
        /// 是否出错
        /// </summary>           
        /// <returns>返回是否出错</returns>
        public bool IsError()
        {
            return this.Code == "ERROR";
        }
    }
}
