/*
 * Registers every component in this module's own assembly with the IoC container by convention,
 * after the base module installation has run.
 */
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.BasicConfigModules.Domain
{
    /// <summary>
    /// 模块系统配置模块
    /// </summary>
    public class AppBasicConfigDomainModule : AppModule
    {
        public override void Install()
        {
            base.Install();

            //1.注册模块Dll文件的组件
            IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
