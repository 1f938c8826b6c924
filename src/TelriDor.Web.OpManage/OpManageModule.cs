using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.OpManage
{
    /// <summary>
    /// 运营管理模块: 账套、数据库、加密狗、登录与系统设置页的服务按约定注册 (随其所在程序集)
    /// </summary>
    [DependsOn(typeof(TorreNexCoreModule))]
    public class OpManageModule : AppModule
    {
    }
}
