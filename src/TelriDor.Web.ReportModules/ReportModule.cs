/*
 * Application module that depends on AppCoreUIModule. After the base install it registers this
 * assembly's types with the IoC container by convention, so providers and controllers here can be
 * resolved.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.UI;
namespace TelriDor.Web.ReportModules
{
    [DependsOn(typeof(AppCoreUIModule))]
    public class ReportModule:AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
