/*
 * Wraps an API reply as data, a status code and a message. Code starts at 200 and message empty;
 * the string constructor and both Error factories set code to -1, while the data constructor keeps
 * 200 and the three-argument one takes any code given.
 */
using System;

namespace System
{
    /// <summary>
    /// 统一api返回消息
    /// </summary>
    [Serializable]
    public class ObjResult<T>
    {
        /// <summary>
        /// 消息主体
        /// </summary>
        public T data { get; set; }

        /// <summary>
        /// 状态码
        /// </summary>
        public int code { get; set; } = 200;

        /// <summary>
        /// 消息
        /// </summary>
        public string message { get; set; } = string.Empty;

        public ObjResult()
        {

        }

        /// <summary>
        /// 创建错误消息模型
        /// </summary>
        /// <param name="msg">错误信息</param>
        public ObjResult(string msg)
        {
            this.code = -1;
            this.message = msg;
        }

        /// <summary>
        /// 正常消息
        /// </summary>
        /// <param name="data"></param>
        public ObjResult(T data)
        {
            // For ObjResult<string>, a call with one string argument binds to the message
            // constructor instead, because C# prefers the overload whose parameter is not a type
            // parameter; so new ObjResult<string>("ok") yields code -1 with message "ok" and null
            // data.
            this.data = data;
        }

        /// <summary>
        /// 创建消息模型
        /// </summary>
        /// <param name="code">错误代码</param>
        /// <param name="data">消息主体</param>
        /// <param name="message">错误信息</param>
        public ObjResult(int code, T data, string message = "")
        {
            // No check applies: code 0, 200 or any other value is kept as given, and message
            // defaults to empty.
            this.code = code;
            this.data = data;
            this.message = message;
        }

        public static ObjResult<T> Error(string message)
        {
            return new ObjResult<T>()
            {
                code = -1,
                message = message
            };
        }

        public static ObjResult<T> Error(T t,string message)
        {
            return new ObjResult<T>()
            {
                code = -1,
                data = t,
                message = message
            };
        }


    }
}
