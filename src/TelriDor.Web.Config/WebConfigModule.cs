using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 配置模块: 系统、用户与单据设置的服务按约定注册 (随其所在程序集)
    /// </summary>
    public class WebConfigModule : AppModule
    {
    }
}
