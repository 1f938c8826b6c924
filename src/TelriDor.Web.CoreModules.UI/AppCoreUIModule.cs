/*
 * Registers this assembly's implementations with the IoC container by convention when the module
 * installs, after base installation, depending on AppCoreModule.
 */
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.CoreModules.Application;

namespace TelriDor.Web.CoreModules.UI
{
    [DependsOn(typeof(AppCoreModule))]
    public class AppCoreUIModule : AppModule
    {
        public override void Install() 
        {
            base.Install();
            //--注册当前程序集下的自定义实现
            this.IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
