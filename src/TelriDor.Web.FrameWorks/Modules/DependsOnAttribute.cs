/*
 * Marks the modules a module depends on, so that startup installs those modules first.
 */
using System;

namespace TelriDor.Web.FrameWorks.Modules
{
    /// <summary>
    /// 模块所依赖的模块: 启动时先安装它们
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(params Type[] dependedModuleTypes)
        {
            // A null array becomes an empty one, so readers never have to check for null.
            DependedModuleTypes = dependedModuleTypes ?? new Type[0];
        }

        public Type[] DependedModuleTypes { get; private set; }
    }
}
