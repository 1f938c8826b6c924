namespace TelriDor.Web.FrameWorks.HangFire
{
    /// <summary>
    /// 后台任务: 按其配置的Cron定时执行的工作
    /// </summary>
    public interface IBackgroundWorkerDo
    {
        void DoWork();
    }
}
