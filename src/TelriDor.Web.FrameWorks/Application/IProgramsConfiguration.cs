using System;

namespace TelriDor.Web.FrameWorks.Application
{
    /// <summary>
    /// 程序相关信息: 路径、应用程序域id、主库名称与服务器, 启动时由 Initialize 记下, 供之后使用
    /// </summary>
    public interface IProgramsConfiguration
    {
        string AppRootPath { get; set; }

        string BaseDirectory { get; set; }

        int DomainID { get; set; }

        string FxMasterDBName { get; set; }

        string DBServer { get; set; }

        /// <summary>
        /// action receives this configuration and fills its values.
        /// </summary>
        void Initialize(Action<IProgramsConfiguration> action);
    }
}
