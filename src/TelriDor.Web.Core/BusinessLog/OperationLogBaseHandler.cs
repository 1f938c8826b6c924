/*
 * Runs the operation log handlers named by OperationLogAttribute markers on a proxied method,
 * giving each handler the method, its arguments, its result and its attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System.Reflection.Emit;
using Galbenia.Dependency;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.BusinessLog
{
    /// <summary>
    /// 操作日志处理
    /// </summary>
    public class OperationLogBaseHandler
    {
        /// <summary>
        /// Resolved once, when the type is first used, and only used to record failures below.
        /// </summary>
        private static ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");

        /// <summary>
        /// 操作日志记录
        /// </summary>
        /// <param name="methodInfo">代理方法</param>
        /// <param name="methodParams">代理方法参数</param>
        /// <param name="result">代理返回结果</param>
        public static void RecordLog(MethodInfo methodInfo, object[] methodParams, object result)
        {
            try
            {
                IEnumerable<OperationLogAttribute> attributes = methodInfo.GetCustomAttributes<OperationLogAttribute>();
                // A method without the attribute is a no-op. With several attributes, each one
                // gets its own handler, resolved by that attribute's IocOperationLogHandlerName.
                if (attributes != null && attributes.Count() > 0)
                {
                    foreach (var item in attributes)
                    {
                        IocInstance.Resolve<IOperationLogHandler>(item.IocOperationLogHandlerName).RecordLog(methodInfo, methodParams, result, item);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including one while resolving or running a handler, is logged and
                // swallowed, so it never reaches the proxied call's caller. Handlers for any
                // remaining attributes are then skipped.
                Logger.Error("[TelriDor]OperationLogBaseHandler.RecordLog", ex);
            }
        }
    }
}
