/*
 * Base class for startup modules. Installing a module registers the services of its assembly by
 * convention into the ioc container. OnInstalled fires only after every module has been installed.
 * The set of assemblies already registered is shared by all modules, so an assembly's services are
 * never registered twice.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Galbenia.Dependency;

namespace TelriDor.Web.FrameWorks.Modules
{
    /// <summary>
    /// 模块: 启动时(AppBootstrapper.Initialize)按依赖顺序 Install, 全部安装后触发 OnInstalled
    /// </summary>
    public abstract class AppModule
    {
        /// <summary>
        /// Static, so this set is shared by every module type for the whole process.
        /// </summary>
        private static readonly HashSet<Assembly> conventionAssemblies = new HashSet<Assembly>();

        /// <summary>
        /// Must be set before Install runs, because Install registers through it.
        /// </summary>
        public IIocManager IocManager { get; internal set; }

        /// <summary>
        /// 所有模块安装完成后触发
        /// </summary>
        public event EventHandler OnInstalled;

        /// <summary>
        /// 按约定(ITransientDependency、ISingletonDependency、IPerThreadDependency)注册模块所在的程序集, 每个程序集只注册一次
        /// </summary>
        public virtual void Install()
        {
            var assembly = GetType().Assembly;
            // Add returns false when the assembly is already in the set, so a second module from
            // the same assembly skips the registration. The lock makes that check-and-add a single
            // step when several threads install modules.
            lock (conventionAssemblies)
            {
                if (!conventionAssemblies.Add(assembly))
                {
                    return;
                }
            }
            // The registration itself happens outside the lock; only the claim on the assembly is
            // guarded.
            IocManager.RegisterAssemblyByConvention(assembly);
        }

        internal void Installed()
        {
            // Nothing happens when no handler is attached.
            OnInstalled?.Invoke(this, EventArgs.Empty);
        }
    }
}
