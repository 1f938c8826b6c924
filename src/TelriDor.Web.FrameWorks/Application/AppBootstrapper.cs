/*
 * Builds the module list by a depth-first walk over DependsOn attributes starting from the startup
 * module, so every dependency comes before the modules that need it. Each module type is created
 * once with Activator and given the container. All modules are installed, Modules is set, and only
 * then is Installed called on each, so every Install has run before any Installed. A type that is
 * not an AppModule, or a dependency cycle, throws before any module is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Modules;

namespace TelriDor.Web.FrameWorks.Application
{
    /// <summary>
    /// 程序启动器: 从启动模块沿 DependsOn 找出全部模块, 依赖在前逐个安装
    /// </summary>
    public class AppBootstrapper : IApplicationBuilder
    {
        private readonly Type startupModuleType;

        private AppBootstrapper(Type startupModuleType, IIocManager iocManager)
        {
            this.startupModuleType = startupModuleType;
            IocManager = iocManager;
        }

        public IIocManager IocManager { get; private set; }

        /// <summary>
        /// 已安装的模块(依赖在前)
        /// </summary>
        public IReadOnlyList<AppModule> Modules { get; private set; } = new List<AppModule>();

        public static AppBootstrapper Create<TStartupModule>() where TStartupModule : AppModule
        {
            return new AppBootstrapper(typeof(TStartupModule), Galbenia.Dependency.IocManager.Instance);
        }

        /// <summary>
        /// 安装全部模块, 再触发各模块的 OnInstalled
        /// </summary>
        public void Initialize()
        {
            var modules = new List<AppModule>();
            // Each module type must have a public parameterless constructor for Activator.
            foreach (var type in SortByDependency(startupModuleType))
            {
                var module = (AppModule)Activator.CreateInstance(type);
                module.IocManager = IocManager;
                modules.Add(module);
            }
            foreach (var module in modules)
            {
                module.Install();
            }
            // Modules is set between the two passes, so Installed handlers already see the full
            // list.
            Modules = modules;
            foreach (var module in modules)
            {
                module.Installed();
            }
        }

        internal static List<Type> SortByDependency(Type startupModuleType)
        {
            var sorted = new List<Type>();
            // visiting holds the types on the current path, while sorted holds finished ones; for
            // example, A depending on B and C, with B depending on C, yields C, B, A.
            var visiting = new HashSet<Type>();
            Visit(startupModuleType, sorted, visiting);
            return sorted;
        }

        private static void Visit(Type moduleType, List<Type> sorted, HashSet<Type> visiting)
        {
            // A module reached along several paths is added only once.
            if (sorted.Contains(moduleType))
            {
                return;
            }
            if (!typeof(AppModule).IsAssignableFrom(moduleType))
            {
                throw new ArgumentException(moduleType.FullName + " is not an AppModule.");
            }
            // Meeting a type that is still on the current path means the dependencies loop back to
            // it.
            if (!visiting.Add(moduleType))
            {
                throw new InvalidOperationException("Circular module dependency at " + moduleType.FullName + ".");
            }
            // Inherited DependsOn attributes are read too, so a derived module also pulls in its
            // base module's dependencies.
            foreach (var dependsOn in moduleType.GetCustomAttributes<DependsOnAttribute>(true))
            {
                foreach (var dependency in dependsOn.DependedModuleTypes)
                {
                    Visit(dependency, sorted, visiting);
                }
            }
            visiting.Remove(moduleType);
            sorted.Add(moduleType);
        }
    }
}
