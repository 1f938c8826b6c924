/*
 * Base exception of the framework, with an optional Code string beside the message.
 */
using System;

namespace Galbenia.Exceptions
{
    /// <summary>
    /// 框架异常，可带错误代码
    /// </summary>
    public class GalbeniaException : Exception
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public string Code { get; private set; }

        public GalbeniaException(string message) : base(message)
        {
        }

        public GalbeniaException(string code, string message) : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// This constructor and the message-only one leave Code null; only the two-string
        /// constructor sets it.
        /// </summary>
        public GalbeniaException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
