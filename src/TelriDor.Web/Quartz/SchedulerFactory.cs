using Quartz;

namespace TelriDor.Web.Quartz
{
    /// <summary>
    /// The program's job scheduler: schedules a job under its name on a cron expression, starting
    /// the scheduler with the first job.
    /// </summary>
    public static class SchedulerFactory
    {
        private static global::Quartz.IScheduler scheduler;

        public static void JobsFactory<TJob>(string name, string cronExpression) where TJob : global::Quartz.IJob
        {
            if (scheduler == null)
            {
                scheduler = new global::Quartz.Impl.StdSchedulerFactory().GetScheduler().GetAwaiter().GetResult();
                scheduler.Start().GetAwaiter().GetResult();
            }
            var job = global::Quartz.JobBuilder.Create<TJob>().WithIdentity(name).Build();
            var trigger = global::Quartz.TriggerBuilder.Create().WithIdentity(name).WithCronSchedule(cronExpression).Build();
            scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
        }
    }
}
