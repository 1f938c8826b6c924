/*
 * Keeps worker actions in a static dictionary keyed by WorkerID and schedules one Quartz job per
 * ID, whose Execute finds the action by the job key's name. The scheduler is created and started
 * on first use. Calling again with the same ID replaces the action and the job, with the new cron.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Quartz;
using Quartz.Impl;

namespace TelriDor.Web.FrameWorks.Abp.HangFire
{
    /// <summary>
    /// 后台任务代理: 每个任务以其WorkerID为Quartz作业, 按Cron触发执行登记的工作
    /// </summary>
    public class QuartzBackgroudWorkerProxy : IBackgroudWorkerProxy
    {
        /// <summary>
        /// Static so that WorkerJob, which Quartz creates itself, can reach the action by job name
        /// alone.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Action> Works = new ConcurrentDictionary<string, Action>();
        private readonly Lazy<IScheduler> scheduler = new Lazy<IScheduler>(() =>
        {
            var created = new StdSchedulerFactory().GetScheduler().GetAwaiter().GetResult();
            created.Start().GetAwaiter().GetResult();
            return created;
        });

        public void AddOrUpdate(WorkerConfig config, Action work)
        {
            Works[config.WorkerID] = work;
            var key = new JobKey(config.WorkerID, nameof(QuartzBackgroudWorkerProxy));
            var job = JobBuilder.Create<WorkerJob>().WithIdentity(key).Build();
            var trigger = TriggerBuilder.Create().WithIdentity(config.WorkerID, nameof(QuartzBackgroudWorkerProxy)).WithCronSchedule(config.Cron).Build();
            // Deleting first lets the same key be scheduled again when a worker's cron or action
            // changes.
            scheduler.Value.DeleteJob(key).GetAwaiter().GetResult();
            scheduler.Value.ScheduleJob(job, trigger).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Quartz will not start the same job key again while a previous run's returned task is
        /// still running.
        /// </summary>
        [DisallowConcurrentExecution]
        private class WorkerJob : IJob
        {
            public Task Execute(IJobExecutionContext context)
            {
                return Task.Run(Works[context.JobDetail.Key.Name]);
            }
        }
    }
}
