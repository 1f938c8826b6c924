using System;
using System.Runtime.Serialization;

namespace TelriDor.Web.BasicConfigModules.Domain
{
    /// <summary>
    /// 基础异常
    /// </summary>
    public class BasicException : Exception
    {
        /// <summary>
        /// Lets domain code raise failures that callers can catch separately from other exceptions,
        /// as DoNegativeStockChange does.
        /// </summary>
        public BasicException() : base() { }
        //
        // 摘要:
        //     使用指定的序列化和上下文信息初始化 System.Exception 类的新实例。
        //
        // 参数:
        //   info:
        //     有关所引发异常的序列化对象数据。
        //
        //   context:
        //     有关源或目标的上下文信息。
        //
        // 异常:
        //   T:System.ArgumentNullException:
        //     info 参数是空引用（在 Visual Basic 中为 Nothing）。
        //
        //   T:System.Runtime.Serialization.SerializationException:
        //     类名为空或 HResult 为零 (0)。
        public BasicException(SerializationInfo serializationInfo, StreamingContext context) :base(serializationInfo, context) { }
        //
        // 摘要:
        //     使用指定的错误消息初始化 System.Exception 类的新实例。
        //
        // 参数:
        //   message:
        //     描述错误的消息。
        public BasicException(string message) : base(message) { }
        //
        // 摘要:
        //     使用指定的错误消息和对作为此异常原因的内部异常的引用来初始化 System.Exception 类的新实例。
        //
        // 参数:
        //   message:
        //     解释异常原因的错误消息。
        //
        //   innerException:
        //     导致当前异常的异常；如果未指定内部异常，则是一个 null 引用（在 Visual Basic 中为 Nothing）。
        public BasicException(string message, Exception innerException) : base(message, innerException) { }
    }
}
