/*
 * After the base install, registers one singleton QuartzBackgroudWorkerProxy as
 * IBackgroudWorkerProxy, so every resolver shares one scheduler.
 */
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.FrameWorks.Abp.HangFire
{
    /// <summary>
    /// 后台任务模块: 登记后台任务代理(以Quartz按Cron执行)
    /// </summary>
    public class AbpHangfireModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.Register<IBackgroudWorkerProxy, QuartzBackgroudWorkerProxy>(DependencyLifeStyle.Singleton);
        }
    }
}
