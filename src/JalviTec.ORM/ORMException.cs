using System;

namespace JalviTec.ORM
{
    /// <summary>
    ///     表示 Orm 操作期间的异常。
    /// </summary>
    public class ORMException : Exception
    {
        /// <summary>
        ///     初始化 <see cref="ORMException" /> 类的新实例。
        /// </summary>
        /// <param name="message">异常消息。</param>
        public ORMException(string message = "") : base(message)
        {
        }


    }
}
