/*
 * Holds the program's process-wide settings in one singleton instance, which a startup callback
 * fills in once through Initialize.
 */
using Galbenia.Dependency;
using System;

namespace TelriDor.Web.FrameWorks.Application
{
    /// <summary>
    /// 程序相关信息; 单例, 启动时初始化一次
    /// </summary>
    public class ProgramsConfiguration : IProgramsConfiguration, ISingletonDependency
    {
        public string AppRootPath { get; set; }

        public string BaseDirectory { get; set; }

        public int DomainID { get; set; }

        public string FxMasterDBName { get; set; }

        public string DBServer { get; set; }

        /// <summary>
        /// Hands this same instance to the callback, so the caller sets the properties directly on
        /// it. A null callback leaves every value as it was.
        /// </summary>
        public void Initialize(Action<IProgramsConfiguration> action)
        {
            if (action != null)
            {
                action(this);
            }
        }
    }
}
