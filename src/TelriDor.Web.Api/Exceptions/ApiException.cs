/*
 * Exception carrying a numeric code, its string form and a message, with Message overridden to
 * return Msg.
 */
using System;

namespace TelriDor.Web.Api.Exceptions
{
    /// <summary>
    /// Api异常基类
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ApiException() { }
            /// <summary>
            /// 错误码
            /// </summary>
            public int Code { get; set; }
        /// <summary>
        /// 错误码string值
        /// </summary>
        public string Code_Str { get; set; }
        /// <summary>
        /// 错误说明
        /// </summary>
        public string Msg { get; set; }


        public ApiException(int code, string code_Str, string msg):base(msg)
        {
            Code = code;
            Code_Str = code_Str;
            Msg = msg;
        }
        /// <summary>
        /// Sets Code to -1 when only the string code is supplied.
        /// </summary>
        public ApiException(string code_Str, string msg) : this(-1, code_Str, msg)
        {
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public override string Message
        {
            // Message reads Msg, so changing Msg after construction, as the
            // ApiCodeExceptionExtensions overload does, also changes Message. The parameterless
            // constructor leaves it null.
            get { return Msg; }
        }

    }
}
