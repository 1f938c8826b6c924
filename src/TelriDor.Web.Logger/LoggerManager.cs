/*
 * Queues log entries from any thread and writes them on one low-priority background thread started
 * by the static constructor. Producers enqueue under a lock and then signal a ManualResetEvent.
 * The writer waits, resets, drains the whole queue under the same lock and processes the batch
 * outside it, so producers never wait on database writes. For each entry it resolves the
 * ILoggerAction by the entry's action name, checks IsWrite and calls Execute, logging the timing
 * and outcome at debug level.
 */
namespace TelriDor.Web.Logger
{
    using Galbenia.Logging;
    using global::TelriDor.Web.FrameWorks;
    using global::TelriDor.Web.FrameWorks.Application;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public static class LoggerManager
    {
        private static IApplicationBuilder appBuilder;
        static Queue<LogData> Queue = new Queue<LogData>();
        static ManualResetEvent WaitHandle = new ManualResetEvent(false);
        static Thread writeThread = null;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        static LoggerManager()
        {
            // Marked as a background thread so it does not keep the process alive; entries still
            // queued when the process ends are not written.
            writeThread = new Thread(new ThreadStart(LoggerManager.Write));
            writeThread.Priority = ThreadPriority.Lowest;
            writeThread.IsBackground = true;
            writeThread.Start();
        }
        public static void Start(IApplicationBuilder applicationBuilder)
        {
            appBuilder = applicationBuilder;
        }
        /// <summary>
        /// 异步记录程序日志
        /// </summary>
        private static void Write()
        {
            if (writeThread == null) return;

            LogInfo("业务日志启动成功");

            // writeThread is this running thread, so the loop lasts for the life of the process.
            while (writeThread.IsAlive)
            {
                WaitHandle.WaitOne();

                // Resetting before draining keeps a signal from being lost. An Add that arrives
                // during the drain either has its item taken now, or leaves the event set so the
                // next wait returns at once.
                WaitHandle.Reset();

                IList<LogData> temp = new List<LogData>();

                lock (Queue)
                {
                    while (Queue.Count > 0)
                    {
                        temp.Add(Queue.Dequeue());
                    }
                }

                WriteItems(temp);
            }
        }

        private static void WriteItems(IList<LogData> items)
        {
            // With the switch off, the drained batch is dropped and is not kept for later.
            if (!LogWriteHelper.IsWriteFxLog)
            {
                return;
            }
            items = items ?? new List<LogData>();
            foreach (var logObject in items)
            {
                if (string.IsNullOrWhiteSpace(logObject.LoggerActionName))
                    continue;
                try
                {
                    var twatch = new System.Diagnostics.Stopwatch();
                    twatch.Start();
                    string logId = logObject.IdentityID;
                    Log.DebugFormat("[日志ID:{1}]WriteItems执行开始,开始时间：{0}", DateTime.Now, logId);
                    // The name must match a component registered by UseBusinessLogger. Any
                    // exception from resolving or executing is logged, and only that entry is
                    // skipped.
                    var logger = IocInstance.Resolve<ILoggerAction>(logObject.LoggerActionName);
                    if (logger == null)
                        continue;
                    // Stays false when configuration turns this handler off, so such entries are
                    // logged as unsuccessful without being executed.
                    bool success = false;
                    //是否记录业务日志；
                    if (logger.IsWrite(logObject.LoggerActionName))
                    {
                        success = logger.Execute(logObject);
                    }
                    twatch.Stop();
                    Log.DebugFormat("[日志ID:{3}]WriteItems执行结束,结束时间:{0}运行时间:{1}毫秒,执行结果:{2}", DateTime.Now, twatch.ElapsedMilliseconds, success ? "成功" : "失败", logId);
                }
                catch (Exception ex)
                {
                    LogError("WriteItems写入异常", ex);
                }
            }
        }
        private static void Add(LogData log)
        {
            lock (Queue)
            {
                Queue.Enqueue(log);
            }

            WaitHandle.Set();
        }

        public static void AddLog(LogData data)
        {
            Add(data);
        }
        private static void LogInfo(string info)
        {
            Log.Info("[TelriDor.LoggerManager] " + info);
        }

        private static void LogError(string info, Exception e = null)
        {
            if (e == null)
                Log.Error("[TelriDor.Web.Logger.LoggerManager] " + info);
            else
                Log.Error("[TelriDor.Web.Logger.LoggerManager] " + info, e);
        }
    }

}
