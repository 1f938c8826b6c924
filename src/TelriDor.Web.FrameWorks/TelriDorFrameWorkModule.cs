using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 框架模块: 其他模块依赖它, 先于它们安装
    /// </summary>
    public class TelriDorFrameWorkModule : AppModule
    {
    }
}
