/*
 * Module for the manufacture web assembly. It declares a dependency on the manufacture core
 * module, and on install it registers this assembly's types with the IoC container by convention.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.Manufacture
{
    [DependsOn(typeof(Core.ManufactureCoreModule))]
    public class ManufactureModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(GetType().Assembly);
        }
    }
}
