/*
 * Declares the VIP application module with dependencies on AppVipDomainModule and CommonModule;
 * its install step runs the base install, then registers this assembly's types by convention with
 * the IoC container.
 */
using TelriDor.Web.CommonModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.VipModules.Core;

namespace TelriDor.Web.VipModules.Application
{
    [DependsOn(typeof(AppVipDomainModule), typeof(CommonModule))]
    public class AppVipModule : AppModule
    {
        public override void Install()
        {
            base.Install();

            IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
