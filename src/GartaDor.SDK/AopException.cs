/*
 * An exception carrying a numeric code and a message. Message is overridden to return the stored
 * text, so Message and ErrorMsg always report the same string.
 */
using System;

namespace GartaDor.SDK
{
    /// <summary>
    /// 授权服务调用的异常，带错误码与说明
    /// </summary>
    public class AopException : Exception
    {
        protected string errorMsg;

        public AopException(int errorCode, string errorMsg) : base(errorMsg)
        {
            ErrorCode = errorCode;
            this.errorMsg = errorMsg;
        }

        /// <summary>
        /// innerException must not be null, because its Message is read in the base call before the
        /// body runs.
        /// </summary>
        public AopException(int errorCode, Exception innerException) : base(innerException.Message, innerException)
        {
            ErrorCode = errorCode;
            errorMsg = innerException.Message;
        }

        public int ErrorCode { get; }

        public string ErrorMsg
        {
            get { return errorMsg; }
        }

        public override string Message
        {
            get { return errorMsg; }
        }
    }
}
