/*
 * Installs this module by running the base install, then registering this assembly's types with
 * the container by convention.
 */
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.CoreModules.Core
{
    public class AppCoreDomainModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(GetType().Assembly);
        }
    }
}
