/*
 * Posting settings registered per thread, along with the result DTOs and the extension methods
 * that create posting handlers. A caller passes a database context to Initialize, optionally
 * running setup in its callback, uses DBContext and States while posting, and then calls After.
 * After resets States and drops the context, so the next use on the same thread starts clean.
 * CreateProvider resolves a handler from the configuration's IoC manager and initializes it with
 * the given context.
 */
using Galbenia.Dependency;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.DbConnection;
using System;
using Galbenia;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks.RealTime;
using Galbenia.Web.Script;
using Galbenia.Web;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 过账配置
    /// </summary>
    public class DefaultBillPassVchConfiguration : IBillPassVchConfiguration,IPerThreadDependency
    {
        public TelriDor.Web.Core.Billings.PassVch.BillPassStatesContext States { get; set; }

        public ITelriDorSession Session { get;  }

        public ICacheDefineManager DefineCacheManager { get; private set; }

        public IIocManager Ioc { get; }

        public IDbContext DBContext { get; private set; }

        public ILogger Log { get; set; } = NullLogger.Instance;

        /// <summary>
        /// 是否结算（销售联动业务用
        /// </summary>
        public bool IsSettle { get; set; }
        /// <summary>
        /// 是否上游单
        /// </summary>
        public bool IsDraftQty { get; set; }

        /// <summary>
        /// Settings has its own IsSettle and IsDraftQty, separate from the properties of the same
        /// names on this class; setting one does not change the other.
        /// </summary>
        public BillPassVchSettings Settings { get; set; } = new BillPassVchSettings();

        public DefaultBillPassVchConfiguration(IIocManager ioc, ITelriDorSession session, ICacheDefineManager defineCacheManager,   ILogger log )
        {
            this.Ioc = ioc;
            this.Session = session;
            this.Log = log;
            this.DefineCacheManager = defineCacheManager;
            this.Settings = new BillPassVchSettings(); 
            this.States = new PassVch.BillPassStatesContext();
            // Settings and States start fresh for each instance, and States is initialized with an
            // empty array of states.
            this.States.Initialize(new BillPassStates[] { });
        }

 
        public void Initialize(IDbContext dbContext, Action action = null)
        {
            // DBContext is set before the callback runs, so the callback can already read it.
            this.DBContext = dbContext;
   
            if (action != null)
            {
                action();
            } 
        }


        /// <summary>
        /// Resets States to an empty set and clears DBContext. DefineCacheManager, Settings and the
        /// two flags keep their values.
        /// </summary>
        public void After()
        {
            this.States.Initialize(new BillPassStates[] { });
            this.DBContext = default(IDbContext);

        }

        ~DefaultBillPassVchConfiguration()
        {
            this.DBContext = default(IDbContext);
            this.States = null;
        }

    }

    public class BillPassVchSettings
    {
        /// <summary>
        /// 是否结算（销售联动业务用
        /// </summary>
        public bool IsSettle { get; set; }
        /// <summary>
        /// 是否上游单
        /// </summary>
        public bool IsDraftQty { get; set; }

    }

    public class GenBillOutPut
    {
        public bool Result { get; set; }

        public string data { get; set; }

        public string Message { get; set; }

        public bool IsValidate { get; set; }

        public long Billnumberid { get; set; }

        public int BillType { get; set; }


    }




    public class GenBillOutputPro
    {
        public bool IsOk { get; set; }

        public GenBillOutputStatus Result { get; set; }

        public string data { get; set; }
    }

    public static class BillPassVchConfigurationExtension
    {
        /// <summary>
        /// 创建单据处理程序
        /// </summary>
        /// <typeparam name="TInterface">接口</typeparam>
        /// <param name="passvchConfig">配置</param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public static TInterface CreateProvider<TInterface>(this IBillPassVchConfiguration passvchConfig, IDbContext dbContext) where TInterface : IBillBaseServiceManager
        {
            var ioc = passvchConfig.Ioc;
            // Throws NotImplementedException when the interface has no registration, before
            // Resolve is attempted.
            if (!ioc.IsRegistered<TInterface>()) throw new NotImplementedException(nameof(TInterface));

            var instance = ioc.Resolve<TInterface>();

            // Each created handler is initialized with the passed dbContext before it is returned,
            // so it works against that context.
            instance.Initialize(dbContext);

            return instance;
        }

        /// <summary>
        /// 创建单据处理程序
        /// </summary>
        /// <typeparam name="TInterface">接口</typeparam>
        /// <typeparam name="TClass">实现类</typeparam>
        /// <param name="passvchConfig">配置</param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public static TInterface CreateProvider<TInterface, TClass>(this IBillPassVchConfiguration passvchConfig, IDbContext dbContext) where TInterface : IBillBaseServiceManager where TClass : class, TInterface
        {
            var ioc = passvchConfig.Ioc;
            // This overload resolves by the concrete TClass type and makes no registration check
            // first.
            var instance = ioc.Resolve<TInterface>(typeof(TClass));

            instance.Initialize(dbContext);

            return instance;
        }
    }
}
