/*
 * Keeps one IoC container for each session connection string in a shared static dictionary and
 * resolves the basic configuration services through it. GetRegistrar and GetResovler both look up
 * the container for the current session's connection string. On first use of a string, they build
 * a new IocManager and register into it the validation pieces, the database context factory and
 * the business services. The GetService overloads resolve through that same per-session container,
 * so registrations and resolutions for one connection string meet in one container.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Base.BankAccount;
using TelriDor.Web.BasicConfigModules.Base.Bank.Services;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Service;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Services;
using TelriDor.Web.BasicConfigModules.Base.Stype.Services;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Service;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System.Collections.Concurrent;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services;
using TelriDor.Web.BasicConfigModules.Base.DataTransfer.Service;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign.Service;
using TelriDor.Web.BasicConfigModules.AllChannelSet;
using TelriDor.Web.BasicConfigModules.Base.Carriage.Service;
using TelriDor.Web.BasicConfigModules.Base.TextCustom.Services;

namespace TelriDor.Web.BasicConfigModules
{
    public class BasicConfigModuleDependencyProvider : IDependencyProvider
    {
        /// <summary>
        /// 默认依赖提供程序实例.
        /// </summary>
        public static readonly IDependencyProvider Default = new BasicConfigModuleDependencyProvider();

        /// <summary>
        /// Ioc管理器.
        /// </summary>
        public static ConcurrentDictionary<string, IIocManager> IocManagers { get; } = new ConcurrentDictionary<string, IIocManager>();

        /// <summary>
        /// Fills a fresh container and returns that same instance, so it can serve directly as the
        /// GetOrAdd factory result.
        /// </summary>
        static IIocManager InstallDependencies(IIocManager iocManager)
        {
            iocManager.Register<IDataAnnotationValidationInvoker, DataAnnotationValidationInvoker>();

            // The interceptor and adapter are transient, so each resolution gets its own instance.
            iocManager.Register<ParameterValidationInterceptor, ParameterValidationInterceptor>(DependencyLifeStyle.Transient);
            iocManager.Register<ParamterAnnotationValidationInvokerAdapter, ParamterAnnotationValidationInvokerAdapter>(DependencyLifeStyle.Transient);

            iocManager.Register<IConnectionStringProvider, ConnectionStringProvider>();
            iocManager.Register<IDbContextFactory, SqlDbContextFactory>();
            iocManager.Register<IBankAccountService, BankAccountService>();
            iocManager.Register<IBankService, BankService>();
            iocManager.Register<IExpAndCommentService, ExpAndCommentService>();
            iocManager.Register<ICarriageUnitService, CarriageUnitService>();
            iocManager.Register<ISTypeService, STypeService>();
            iocManager.Register<IBtypeAppService, BtypeAppService>();
            iocManager.Register<IBtypeCreditService, BtypeCreditService>();
            iocManager.Register<IPtypeCategoryService, PtypeCategoryService>();
            iocManager.Register<IPtypeUnitService, PtypeUnitService>();
            iocManager.Register<IPtypeItemService, PtypeItemService>();
            iocManager.Register<IStypePmPriceService, StypePmPriceService>();
            iocManager.Register<IDataTransferService, DataTransferService>();
            iocManager.Register<IPriceTackService, PriceTackService>();
            iocManager.Register<ICustomDesignService, CustomDesignService>();
            iocManager.Register<IValidator, PtypeValidator>();
            iocManager.Register<ITextCustomService, TextCustomService>();


            iocManager.Register<IAllChannelService, AllChannelService>();


            return iocManager;
        }

        public IIocRegistrar GetRegistrar()
        {
            // GetOrAdd's factory can run more than once when two requests race on a new connection
            // string. Only one container is stored and returned to both callers, and the extra one
            // is dropped unused. For example, sessions on strings A and B get two separate
            // containers, while a later session on A reuses A's container.
            var ret = IocManagers.GetOrAdd(DbConnection.ConnectionUtils.GetSessionConnectionString, k =>
            {
                return InstallDependencies(new IocManager());
            });

            return ret;
        }

        /// <summary>
        /// Uses the same lookup as GetRegistrar, so the resolver returned is the container that
        /// registrations went into.
        /// </summary>
        public IIocResolver GetResovler()
        {
            var ret = IocManagers.GetOrAdd(DbConnection.ConnectionUtils.GetSessionConnectionString, k =>
            {
                return InstallDependencies(new IocManager());
            });
            return ret;
        }

        /// <summary>
        /// Resolves from the current session's container; the caller disposes the wrapper when
        /// finished with the service.
        /// </summary>
        public IDisposableDependencyObjectWrapper<TType> GetService<TType>()
        {
            return this.GetResovler().ResolveAsDisposable<TType>();
        }

        public IDisposableDependencyObjectWrapper<TType> GetService<TType>(object arguments)
        {
            return this.GetResovler().ResolveAsDisposable<TType>(arguments);
        }
    }
}
