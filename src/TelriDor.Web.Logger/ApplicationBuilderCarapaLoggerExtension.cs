/*
 * Reads the log-manager entries from the configuration section and registers each named concrete
 * type as a transient ILoggerAction in the application's Windsor container. Each registration is
 * keyed by the entry's class name, which is the same name LoggerManager later uses to resolve
 * handlers. UseBusinessLogger therefore belongs in startup, before any queued entry is written.
 */
namespace TelriDor.Web.Logger
{
    using global::TelriDor.Web.FrameWorks.Application;
    using global::TelriDor.Web.FrameWorks.Configuration;
    using System;
    using System.Linq;
    using global::Castle.Windsor;
    using global::Galbenia.Logging;
    using global::Castle.MicroKernel.Registration;

    public static class ApplicationBuilderCarapaLoggerExtension
    {
        public static IApplicationBuilder UseBusinessLogger(this IApplicationBuilder app)
        {
            RegisterBusinessLog(app);
            return app;
        }

        /// <summary>
        /// 向ioc容器注册日志处理程序类型
        /// </summary>
        /// <param name="app"></param>
        private static void RegisterBusinessLog(IApplicationBuilder app)
        {
            try
            {
                TelriDorSection section = TelriDorSection.Section;
                if (section == null)
                    return;
                LogManagerCollection logs = section.LogManager;
                if (logs == null || logs.Count <= 0)
                    return;
                foreach (LogItemAssemblyInfo log in logs)
                {
                    // Type.GetType needs an assembly-qualified name for types outside the calling
                    // or core assemblies. An unresolved name is logged and skipped, so the
                    // remaining entries still register.
                    Type type = Type.GetType(log.Type);
                    if (type == null)
                    {
                        Log.Error(string.Format("注册业务日志时，找不到相关类型；{0}。", log.Type));
                        continue;
                    }
                    var iocName = log.ClassName;
                    // Transient lifestyle gives a new handler instance per resolve. Windsor
                    // rejects duplicate component names, and that exception lands in the catch
                    // below, which stops registration of any later entries.
                    var component = Component.For<ILoggerAction>().ImplementedBy(type).Named(iocName).LifestyleTransient();
                    app.IocManager.IocContainer.Register(component);
                }
            }
            catch (Exception e)
            {
                Log.ErrorFormat(string.Format("注册业务日志类型异常；{0}", e));
            }
        }
    }

}
