/*
 * Module declared to depend on the core and framework modules; on install it runs the base
 * installation, then registers this assembly's types in the IoC container by convention.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.UserParams
{
    [DependsOn(typeof(TorreNexCoreModule), typeof(TelriDorFrameWorkModule))]
    public class TorreNexUserParamsModule : AppModule
    {
        public TorreNexUserParamsModule()
        {
        }

        public override void Install()
        {
            base.Install();
            ((IIocRegistrar)IocManager).RegisterAssemblyByConvention(GetType().Assembly);
        }
    }
}
