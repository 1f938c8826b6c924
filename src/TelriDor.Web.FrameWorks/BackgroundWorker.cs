/*
 * Base class for scheduled jobs. Each subclass hands its DoWork to the worker proxy under its
 * WorkerConfig as soon as it is constructed, so creating the worker is what registers it.
 */
using TelriDor.Web.FrameWorks.HangFire;

namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 后台任务基类: 创建时经代理按配置登记 DoWork
    /// </summary>
    public abstract class BackgroundWorker<T> : IBackgroundWorkerDo where T : BackgroundWorker<T>
    {
        protected BackgroundWorker(IBackgroudWorkerProxy workMiddleware, WorkerConfig config)
        {
            workMiddleware.AddOrUpdate(config, DoWork);
        }

        public abstract void DoWork();
    }
}
