/*
 * Serves the advance-receipt bill page. On load it puts a bill header and layout switches into the
 * page Context, and its web methods let client script fetch lookups and load, save, pass or revoke
 * bills. Nearly every call is handed to one of two resolved services: PreSettleBillAppService,
 * which the constructor binds to the pre-gather bill type, and the shared PublicAppService. That
 * service's _IsIni flag is shared state marking opening-balance (期初) mode. The constructor sets it
 * from the ini query value, Initialize overwrites it from a loaded bill, and GetNewBillData resets
 * it from the client before NewBill reads it.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.VipModules.Application;

namespace TelriDor.Web.CoreModules.UI.Arap.PreSettleBill
{
    /// <summary>
    /// 页面：预收款单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(PreSettleBillLimitValidator), PreSettleBillPagePowerItem.SeePage)]
    public partial class PreSettleBill : BillBaseController<PreSettleBillPageParams>, IBillPages
    {
        #region 属性(Properties)      
        /// <summary>
        /// Fixed bill type for this page; it is passed to the services so that binding, new-bill
        /// and neighbour-bill calls all target pre-gather bills.
        /// </summary>
        public BillType BillTypes { get { return BillType.PREGATHER_VCHTYPE; } }
        public IPreSettleBillAppService PreSettleBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        #endregion

        #region 构造函数(Constructors)
        /// <summary>
        /// Builds the services before Initialize runs. Only the query value ini="1" turns on
        /// opening-balance mode; any other value, including a missing one, leaves it off.
        /// </summary>
        public PreSettleBill()
        {
            String strIni = Request.QueryString["ini"];
            bool IsIni = false;
            if (strIni == "1")
            {
                IsIni = true;
            }
            PreSettleBillAppService = Resolve<IPreSettleBillAppService>();
            // Binding ties the app service to this bill type right after it is resolved, so later
            // calls such as LoadBill, Save and Pass work on pre-gather bills.
            PreSettleBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            PublicAppService._IsIni = IsIni;
        }
        #endregion

        #region 方法(Methods)
        /// <summary>
        /// Fills the Context values the page template reads. An id above zero opens an existing
        /// bill and any other id gets a fresh header. Most of the remaining entries are fixed
        /// switches for the shared bill layout, and a few follow user settings and limits.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (pageParams.BillNumberId > 0)
            {
                long BillNumberId = pageParams.BillNumberId;
                var detail = LoadBill(BillNumberId);
                Context["Bill"] = detail;
                // The loaded bill's own flag replaces the one taken from the query string, so an
                // opening-balance bill stays in that mode even when it is opened without ini=1.
                PublicAppService._IsIni = detail.IsIni;
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            // IsShow 1 gives style MyFlexBlock with isshow false; any other value, 0 included,
            // gives MyFlexBlock2 with isshow true.
            if (pageParams.IsShow == 1)//外部打开展开明细
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["title"] = getTitle();
            Context["GridReadOnly"] = false;
            // Sent to the template as 1 or 0 rather than as a boolean, and read after a loaded
            // bill has already set the flag.
            Context["IsIni"] = PublicAppService._IsIni ? 1 : 0;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            // The employee may be changed only when the user setting allows it and the user is not
            // an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["Currencies"] = GetAccountCurrency();
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // The receivable total shows only on normal bills, and only when the user holds the
            // receivable-balance limit.
            Context["ShowARTotal"] = !PublicAppService._IsIni && LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL;
            Context["configId"] = 173;
            Context["DisplayBillTypes"] = PublicAppService.GetBillTypeList();
            Context["CompleteGoodQtyEnabled"] = false;
            Context["ShowAuditBillProcess"] = false; 
            Context["ntotalVisible"] = true;
            Context["ShowGridComment"] = true;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Import is offered only in opening-balance mode and only when the user also holds the
            // opening-bill import limit.
            Context["Import"] = PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT;
        }
        /// <summary>
        /// Reads the query string again: null becomes empty, and only "1" adds the 期初 prefix. So
        /// ini=1 gives 期初预收款单 and ini=0 gives 预收款单, whatever flag a loaded bill carries.
        /// </summary>
        private string getTitle()
        {
            String strIni = Request.QueryString["ini"];
            if (strIni == null) { strIni = ""; }
            String name = "预收款单";
            if (strIni == "1")
            {
                name = "期初" + name;
            }
            return name;
        }
        /// <summary>
        /// Returns the first row of the Value column from Sys_SType_UserConfig for config number
        /// '1' and the given SID. It opens its own database context, which is disposed before the
        /// row is returned, and passes SID as a parameter rather than in the SQL text.
        /// </summary>
        public IHashObject GetIniSflag(int SID)
        {
            IHashObject hashObj = null;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@SID", SID);
                hashObj = ctx.SelectFirstRow("SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID ", param);
            }
            return hashObj;
        }
        #endregion

        #region Webmethod(Method)

        /// <summary>
        /// 保存之后刷新抬头信息
        /// </summary>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh header for the next bill from the values the client sends back after
            // a save.
            return this.PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        /// <summary>
        /// 获取左侧账户下拉菜单项
        /// </summary>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 根据账户类型获取账户信息
        /// </summary>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        //获取往来单位 应收应付 预收 预付 余额
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Passes bid, sid, cid and billType straight to the service and returns the unit's
            // receivable, payable and advance balances.
            return PublicAppService.GetBtypeNArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 1.根据传过来的类型生成单据编号。
        /// 2.监测传进来的单据编号是否重复。
        /// 3.如果单据编号为空，则保存时应有双击
        /// </summary>
        /// <param name="bill">传过来的单据编号</param>
        /// <returns>生成的单据编号</returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取往来单位默认业务员.
        /// </summary>
        /// <param name="bid">往来单位编号.</param>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        /// <param name="bid">往来单位编号.</param>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 获取单据表头自定义信息
        /// </summary>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the client's draft flag to an operation type. Draft 1 gives 0, and any other
            // value, such as 0 or 2, gives 1.
            int opertionType = 0;
            if (draft == 1)
            {
                opertionType = 0;
            }
            else
            {
                opertionType = 1;
            }

            return PublicAppService.IsPrintTipRequired(billtype, opertionType);
        }

        /// <summary>
        /// 执行载入订单时的函数
        /// </summary>
        [WebMethod]
        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            return PreSettleBillAppService.LoadOrder(orderIDs);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 载入单据
        /// </summary>
        [WebMethod]
        public PreSettleBillOutput LoadBill(long billnumberId)
        {
            return PreSettleBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// 保存单据前的审核
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(PreSettleBillInput preSettleBill)
        {
            return PreSettleBillAppService.Auditing(preSettleBill);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        [WebMethod]
        [MethodAuthority(PreSettleBillPagePowerItem.SaveDraft)]
        [BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.Add)]
        public BillResultOutput Save(PreSettleBillInput PreSettleBill)
        {
            // A validation failure comes back as a result that holds every error from every failed
            // object, flattened into one list, so the client shows the errors instead of receiving
            // a fault. Other exceptions still propagate.
            try
            {
                return PreSettleBillAppService.Save(PreSettleBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        [WebMethod]
        [MethodAuthority(PreSettleBillPagePowerItem.Pass)]
        [BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.Pass)]
        public BillResultOutput Pass(PreSettleBillInput PreSettleBill)
        {
            // Converts validation errors the same way Save does. The attributes require the Pass
            // power and log the call as a pass operation.
            try
            {
                return PreSettleBillAppService.Pass(PreSettleBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核
        /// </summary>
        [WebMethod]
        [BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(PreSettleBillInput PreSettleBill)
        {
            // The revoke parameters carry the bill id, the bill type and the current session's
            // employee, so the revocation is made as the logged-in employee.
            RevokeAuditParams revoke = new RevokeAuditParams();
            revoke.BillnumberID = PreSettleBill.BillNumberId;
            revoke.BillType = PreSettleBill.BillType;
            revoke.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revoke);
        }

        [WebMethod]
        public bool IsContainAudit(PreSettleBillInput PreSettleBill)
        {
            // Builds the same parameters as RevokeAuditBill, but without an employee, and only
            // asks the auditing provider whether the bill contains audit steps.
            RevokeAuditParams revoke = new RevokeAuditParams();
            revoke.BillnumberID = PreSettleBill.BillNumberId;
            revoke.BillType = PreSettleBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(revoke);
        }

        /// <summary>
        /// 获取新建单据数据.
        /// </summary>
        /// <param name="param">单据参数</param>
        /// <returns>返回新建单据数据</returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The client's IsIni value, false when it is absent, overwrites the shared service
            // flag before NewBill runs, so the new header follows the mode the client is in.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 获取上(下)张单据.
        /// </summary>
        /// <param name="param">单据参数</param>
        /// <returns>返回单据数据</returns>
        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing values default to id -1, falg 1 and IsIni false. The falg value is passed to
            // the service unchanged.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }
        #endregion

        #region 流程相关
        /// <summary>
        /// 获取载入单据地址.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the selector service for the address used to load bills of the given
            // type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        #endregion
    }
}
