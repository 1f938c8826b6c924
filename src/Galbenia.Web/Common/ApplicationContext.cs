/*
 * Gives each request an ID from a process-wide counter and puts it in the logical call context
 * under "_RequestID". The ID is also copied to the request's log item when one is attached.
 * GetValue reads any logical call-context value by name.
 */
using System;
using System.Threading;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 一次请求调用链上的上下文值（请求 ID 等）
    /// </summary>
    public static class ApplicationContext
    {
        /// <summary>
        /// Seeded with the time in ticks when the type is first used, so IDs keep increasing from
        /// that value.
        /// </summary>
        private static long lastRequestId = DateTime.Now.Ticks;

        /// <summary>
        /// 为本次请求分配请求 ID（"_RequestID"），并记到请求的日志项上
        /// </summary>
        public static void InitCallContext(HttpContext context)
        {
            // Interlocked.Increment keeps IDs unique even when requests start on several threads
            // at once.
            string requestId = Interlocked.Increment(ref lastRequestId).ToString();
            CallContext.LogicalSetData("_RequestID", requestId);
            LogItem logItem = LogQueue.GetLogItem(context);
            // Without a log item stored by LogQueue.SetLogItem beforehand, the ID lives only in
            // the call context.
            if (logItem != null)
            {
                logItem.RequestId = requestId;
            }
        }

        public static object GetValue(string name)
        {
            return CallContext.LogicalGetData(name);
        }
    }
}
