/*
 * Gives startup modules one shared handle to the ioc container, so each can register its own
 * services there.
 */
using Galbenia.Dependency;

namespace TelriDor.Web.FrameWorks.Application
{
    /// <summary>
    /// 应用启动器: 启动时各模块(UseBusinessLogger...)经它向ioc容器注册
    /// </summary>
    public interface IApplicationBuilder
    {
        IIocManager IocManager { get; }
    }
}
