/*
 * Registers all types in this module's assembly with the IoC container by convention, after the
 * base module's install step runs.
 */
using TelriDor.Web.FrameWorks.Modules;
using System.Reflection;
namespace TelriDor.Web.VipModules.Core
{
    public class AppVipDomainModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            this.IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
