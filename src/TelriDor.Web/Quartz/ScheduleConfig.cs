
/*
 * Registers the four Quartz jobs, each under a name and a cron expression.
 */
namespace TelriDor.Web.Quartz
{
    public class ScheduleConfig
    {
        public static void ScheduleConfiguration()
        {
            // Quartz cron fields start with seconds, minutes and hours, so these read as daily at
            // 18:00, 19:00, 02:00 and 03:00.
            SchedulerFactory.JobsFactory<ClearReadMsgJob>("ClearReadMsg", "0 0 18 * * ? *");

            SchedulerFactory.JobsFactory<ClearUnreadMsgJob>("ClearUnreadMsg", "0 0 19 * * ? *");


            //销售预统计表
            SchedulerFactory.JobsFactory<StatPreDataJob>("StatPreDataJob", "0 0 2 * * ?");

            SchedulerFactory.JobsFactory<AttachFileJob>("AttachFileJob", "0 0 3 * * ?");

        }
    }
}
