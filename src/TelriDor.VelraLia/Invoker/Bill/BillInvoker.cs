/*
 * Holds the state shared by every bill invoker: the requested operation, its parameters, the bill
 * type, a logger and the bill configuration. Derived invokers read these protected members and
 * resolve their services through Manger.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 通用单据调用器
    /// </summary>
    public class BillInvoker
    {
        public ILogger Logger { get; set; }

        protected Type ServiceType { get; set; }
        protected string MethodName { get; set; }
        protected object[] Param { get; set; }
        protected BillType BillType { get; set; }
        protected IBillAppConfiguration Config { get; set; }

        /// <summary>
        /// The field initializer runs before the constructor body, so GetLog and the Config
        /// resolution can already use the container.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        public BillInvoker(Type serviceType, string methodName, object[] param, BillType billType)
        {
            // The logger is set first and is never left null.
            Logger = GetLog();
            ServiceType = serviceType;
            MethodName = methodName;
            Param = param;
            BillType = billType;
            // The configuration is resolved once, when the invoker is built.
            Config = Manger.Resolve<IBillAppConfiguration>();
        }

        /// <summary>
        /// 获取日志
        /// </summary>
        /// <returns></returns>
        private ILogger GetLog()
        {
            // When no ILogger is registered, a NullLogger is returned so derived classes can call
            // Logger.Error without a null check.
            if (!Manger.IsRegistered<ILogger>())
            {
                ILogger nullLogger = new NullLogger();
                return nullLogger;
            }
            return Manger.Resolve<ILogger>();
        }
    }
}
