namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 后台任务配置: 任务标识与Cron表达式(秒 分 时 日 月 周)
    /// </summary>
    public class WorkerConfig
    {
        public string WorkerID { get; set; }

        public string Cron { get; set; }
    }
}
