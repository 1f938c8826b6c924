/*
 * Declares a module that depends on AppBasicConfigModule and, when installed, registers this
 * assembly's types by convention after the base installation.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.BasicConfigModules.Base.BankAccount;
using TelriDor.Web.BasicConfigModules.Base.Bank.Services;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Services;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.BasicConfigModules
{
    [DependsOn(typeof(AppBasicConfigModule))]
    public class BasicConfigModule : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(GetType().Assembly);
        }
    }
}
