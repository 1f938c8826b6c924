/*
 * Application-layer module that depends on the basic-config domain module; installing it runs the
 * base setup, then registers this assembly's types with the container by convention.
 */
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.BasicConfigModules.Application
{
    /// <summary>
    /// 应用层模块
    /// </summary>
    [DependsOn(typeof(AppBasicConfigDomainModule))]
    public class AppBasicConfigModule : AppModule
    {
        /// <summary>
        /// 安装
        /// </summary>
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);
        }
    }
}
