using System;
using System.Data;

namespace JalviTec.ORM
{
    /// <summary>
    /// Each hook is a nullable delegate; anything raising an event must check for null before
    /// invoking it.
    /// </summary>
    public class AopEvents
    {
        /// <summary>
        /// 执行前
        /// </summary>
        public Action<string, CommandType?> OnStarting { get; set; }

        /// <summary>
        /// 执行完成
        /// </summary>
        public Action<object, string> OnCompleted { get; set; }

        /// <summary>
        /// 执行失败及事务失败回滚后
        /// </summary>
        public Action<string, object> OnEnd { get; set; }
        /// <summary>
        /// 执行出错
        /// </summary>
        public Action<ORMContextException> OnError { get; set; }
    }
}
