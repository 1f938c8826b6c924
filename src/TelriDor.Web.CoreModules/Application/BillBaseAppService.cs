/*
 * Shared base for bill application services. The constructor copies the IoC manager, session and
 * cache-define manager out of the given configuration, then calls RegisterService, which resolves
 * the database factory, null-value handler, public app service and auditing provider. Bind points
 * that configuration at one bill type and lets the caller adjust it further.
 * RecordBillOperationLog packs a bill's key fields, the current operator and the client IP into a
 * HashObject for the bill operation log. GetBaseCurrency reads one currency row straight from the
 * database.
 */
using System;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings;
using TelriDor.Runtime.Session;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.BillPublicService.UserDefine;

namespace TelriDor.Web.CoreModules.Application
{
    ///<summary>
    ///单据应用服务 基类
    ///</summary>
    public abstract class BillBaseAppService : IBillBaseAppService, ITransientDependency
    {
        public TelriDor.ILogger Logger { get; set; }


        protected readonly ITelriDorSession session;
        protected readonly ICacheDefineManager defineManager;

        protected IIocManager IocManager { get; set; }
        protected IDbContextFactory DBFactory { get; set; }
        protected IObjectMemberNullValueHandler ValueHandler { get; set; }
        protected IPublicAppService appService;
        protected IBillAuditingProvider billAuditAppService { get; set; }
        /// <summary>
        /// The configuration is bound to the bill type's integer value first, so the callback sees
        /// it already bound; if Configuration is null the binding is skipped, but a non-null
        /// callback is still invoked with null.
        /// </summary>
        public virtual void Bind(BillType billtype, Action<IBillAppConfiguration> action = null)
        {
            if (Configuration != null)
            {
                Configuration.Bind(billtype.ToInt());
            }
            if (action != null)
            {
                action(Configuration);
            }
        } 

        /// <summary>
        /// The configuration must not be null, since its members are read directly; RegisterService
        /// is virtual and runs here, before any subclass constructor body, so an override cannot
        /// rely on fields the subclass sets in its own constructor.
        /// </summary>
        public BillBaseAppService(IBillAppConfiguration configuration)
        {
            Configuration = configuration;
            IocManager = configuration.IocMgr;
            session = configuration.Session;
            defineManager = configuration.CacheDefineMgr;
            RegisterService(configuration.IocMgr);
        }
        protected virtual void RegisterService(IIocManager iocMgr)
        {
            DBFactory = iocMgr.Resolve<IDbContextFactory>();
            ValueHandler = iocMgr.Resolve<IObjectMemberNullValueHandler>();
            appService = iocMgr.Resolve<IPublicAppService>();
            billAuditAppService = iocMgr.Resolve<IBillAuditingProvider>();
        }
        
        public IBillAppConfiguration Configuration { get; set; }

        public BillAppModulesConfiguration AppConfiguration { get; set; }

        /// <param name="BillNumberID">单据ID</param>
        /// <param name="BillType">单据类型</param>
        /// <param name="BillCode">单据编号</param>
        /// <param name="BillDate">日期</param>
        /// <param name="dealbid">交易单位</param>
        /// <param name="bid">结算单位</param>
        /// <param name="eid">业务员</param>
        /// <param name="did">部门</param>
        /// <param name="ntotalmoney">本币金额</param>
        /// <param name="type">日志类型</param>
        /// <param name="draft">是否为草稿</param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode,string BillDate,
            int dealbid, int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            using (IDbContext db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Nothing is written when no logger action is registered under this name or when
                // that action reports that writing is turned off.
                var logact = FrameWorks.IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                if (logact != null && logact.IsWrite("BillOperationLogExecute"))
                {
                    var d = new HashObject();
                    d.Add("billnumberid", BillNumberID);
                    d.Add("billtype", BillType);
                    d.Add("billcode", BillCode);
                    d.Add("billdate", BillDate);
                    d.Add("dealbid", dealbid);
                    d.Add("bid", bid);
                    d.Add("eid", eid);
                    d.Add("did", did);
                    d.Add("ntotalmoney", ntotalmoney);
                    d.Add("operationtype", type);
                    // The operator comes from the current session, separate from the eid argument,
                    // which is the bill's salesperson.
                    d.Add("operateeid", SessionManager.EID);
                    d.Add("draft", draft);
                    d.Add("ip", GetIP()); 
                    LogWrite.BillOperation(d);
                }
            }
        }
        /// <summary>
        /// Tries the X-Forwarded-For header, then REMOTE_ADDR, then UserHostAddress, keeping the
        /// first non-empty one; outside a web request it returns an empty string.
        /// </summary>
        private string GetIP()
        {
            if (System.Web.HttpContext.Current == null) return string.Empty;

            var request = System.Web.HttpContext.Current.Request;
            if (request == null) return string.Empty;
            var result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result)) {
                result = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(result)) {
                result = request.UserHostAddress;
            }
            string regIP = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(result) && System.Text.RegularExpressions.Regex.IsMatch(result, regIP))
                return result;
            return "127.0.0.1";
        }



        public IHashObject GetBaseCurrency()
        {
            // Only the first row with Sysrow=1 is returned, holding its cid and rate.
            string sql = "SELECT cid,rate FROM Ac_Currency WHERE Sysrow=1";
            using (IDbContext db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.SelectFirstRow(sql);
            }
        }

        ~BillBaseAppService()
        {
        }
    }

}
