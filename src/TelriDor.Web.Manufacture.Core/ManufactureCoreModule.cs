/*
 * Registers this module's assembly with the IoC container by convention, after the base install
 * runs.
 */
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.Manufacture.Core
{
    public class ManufactureCoreModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            this.IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
