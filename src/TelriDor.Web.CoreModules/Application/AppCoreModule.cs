/*
 * Installs the module by running the base install and then registering every type in its own
 * assembly with the IoC container by convention, after declaring a dependency on CommonModule.
 */
using System.Reflection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.CoreModules.Application
{
    [DependsOn(typeof(CommonModule))]
    public class AppCoreModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            this.IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
