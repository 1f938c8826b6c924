/*
 * Bundles the services a bill provider needs, all received once through the constructor, together
 * with a bill type that Bind sets later. BillBaseAppProvider copies IocMgr, Logs, Session and
 * CacheDefineMgr from it while being constructed, and its own Bind calls Bind here with the bill
 * type only.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks.RealTime;
namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 单据辅助器配置
    /// </summary>
    public class BillAppConfiguration : IBillAppConfiguration, ITransientDependency
    {
        /// <summary>
        /// Starts as NullLogger, but the constructor replaces it with the injected log.
        /// </summary>
        public ILogger Logs { get; set; } = NullLogger.Instance;
        public BillAppConfiguration(  IIocManager ioc, IDbContextFactory dbFactory,  IOnlineUserManager onlineMgr,ITelriDorSession session, ICacheDefineManager defineCacheManager, ICreateMapper map, ILogger log,  IObjectMemberNullValueHandler valueHander,IDogsAppService dogService  )
        {
            this.DBFactory = dbFactory;
            this.IocMgr = ioc;
            this.Session = session;
            this.CacheDefineMgr = defineCacheManager;
            this.Logs = log;
            this.OnlineUserMgr = onlineMgr;
            this.Maper = map;
            this.ValueHandler = valueHander;
            this.DogService = dogService; 
        }

        public IDogsAppService DogService { get; }
        /// <summary>
        /// Unlike the other services, this one has a public setter, so callers can replace it after
        /// construction.
        /// </summary>
        public IDbContextFactory DBFactory { get; set; }


        public ICreateMapper Maper { get; private set; }

        /// <summary>
        /// Stays 0 until Bind or a direct set assigns it.
        /// </summary>
        public int BillType { get; set; }

        public ICacheDefineManager CacheDefineMgr { get; private set; }

        public IIocManager IocMgr { get; private set; }

        public IOnlineUserManager OnlineUserMgr { get; private set; }

        public ITelriDorSession Session { get; private set; }

        public IObjectMemberNullValueHandler ValueHandler { get; private set; }

        /// <summary>
        /// Sets BillType before running the action, so the action already sees the bound bill type.
        /// </summary>
        public void Bind(int billType, BillAppConfiguration_Action action = null)
        {
            this.BillType = billType;
            if (action != null)
            {
                action.Invoke(this);
            }
        }
    }
}
