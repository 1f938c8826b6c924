/*
 * Declares the core web module, which DependsOn orders after TelriDorFrameWorkModule. Install runs
 * the base step first, then registers this assembly's own types with the IoC container by
 * convention.
 */
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web.Script;
using Galbenia.Web.Sessions;
using Galbenia.Web.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Modules;
using System.Reflection;
using System.Web.Caching;

namespace TelriDor.Web.Core
{
    /// <summary>
    /// Web核心Module模块
    /// </summary>
    [DependsOn(typeof(TelriDorFrameWorkModule))]
    public class TorreNexCoreModule : AppModule
    {
        /// <summary>
        /// 安装操作
        /// </summary>
        public override void Install()
        {
            base.Install();
            //按约定注册程序集
            IocManager.RegisterAssemblyByConvention(this.GetType().Assembly);


        }
    }
}
