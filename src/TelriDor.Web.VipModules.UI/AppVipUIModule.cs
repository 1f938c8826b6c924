/*
 * Registers the VIP UI assembly's components with the IoC container by convention when the module
 * installs. This runs after the base install, and the module depends on AppVipModule.
 */
using Galbenia.Dependency;
using System.Reflection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.VipModules.Application;

namespace TelriDor.Web.VipModules.UI
{
    [DependsOn(typeof(AppVipModule))]
    public class AppVipUIModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(GetType().Assembly);
            
        }
    }
}
