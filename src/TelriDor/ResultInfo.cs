/*
 * Holds a status code and message for an operation; the codes used here are the strings "SUCCESS",
 * "FAILURE" and "ERROR". A new instance starts as SUCCESS with an empty message. The setter
 * methods overwrite both fields together, and the Is methods test Code by exact string comparison.
 */
using System;

namespace TelriDor
{
    /// <summary>
    /// 处理结果
    /// </summary>
    [Serializable]
    public class ResultInfo : IResult
    {


        /// <summary>
        /// 结果  SUCCESS, FAILURE,ERROR
        /// </summary>
        public string Code { get; set; } = "SUCCESS";

        /// <summary>
        /// 结果描述
        /// </summary>
        public string Msg { get; set; } = "";
        public ResultInfo()
        {
        }
        public ResultInfo(string code, string msg)
        {
            this.Code = code;
            this.Msg = msg;
        }

        /// <summary>
        /// 成功说明文字
        /// </summary>
        /// <param name="msg"></param>
        public virtual void Success(string msg = "")
        {
            // Success and Failure overwrite Msg as well, so calling them with the empty default
            // clears any earlier message.
            this.Code = "SUCCESS";
            this.Msg = msg;
        }
        /// <summary>
        /// 失败说明文字
        /// </summary>
        /// <param name="message"></param>
        public void Failure(string message = "")
        {
            this.Code = "FAILURE";
            this.Msg = message;
        }
        /// <summary>
        /// 失败说明文字
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message)
        {
            this.Code = "ERROR";
            this.Msg = message;
        }

        /// <summary>
        /// 错误说明文字
        /// </summary>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        public void Info(string code, string msg)
        {
            // Info accepts any code; a code other than the three names makes IsSuccess, IsFailure
            // and IsError all return false.
            this.Code = code;
            this.Msg = msg;
        }
        public virtual bool IsSuccess()
        {
            // The match is exact and case-sensitive: "success" or " SUCCESS" counts as not
            // successful.
            return this.Code == "SUCCESS";
        }
        public bool IsFailure()
        {
            return this.Code == "FAILURE";
        }
        public bool IsError()
        {
            return this.Code == "ERROR";
        }
    }
}
