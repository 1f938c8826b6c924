/*
 * Contract for the component that schedules work: a worker registers its action here under a
 * WorkerConfig.
 */
using System;

namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 后台任务代理: 按配置登记(或更新)定时执行的工作
    /// </summary>
    public interface IBackgroudWorkerProxy
    {
        void AddOrUpdate(WorkerConfig config, Action work);
    }
}
