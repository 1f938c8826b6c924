/*
 * Serves the page for a payable processing-fee increase bill. The constructor resolves two
 * application services, binds the bill-specific one to this bill type, and copies the "ini" query
 * flag into the shared public service. Initialize then loads an existing bill or builds a new
 * header, and fills the page Context with the display flags and settings the view reads. Most web
 * methods forward client calls to one of the two services. Save and Pass turn validation failures
 * into a result list, and audit revocation goes through a separately resolved auditing provider.
 * The limit validator maps each requested power item to a permission setting, and the grid config
 * exposes only three columns.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models.Bill;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;

namespace TelriDor.Web.CoreModules.UI.Arap.ProcessingFeeAddBill {
    /// <summary>
    /// 应付加工费增加单
    /// </summary>
    [AuthorityProvider(typeof(ProcessingFeeAddBillLimitValidator), ProcessingFeeAddBillPagePowerItem.SeePage)]
    [NeedLogin]
    public class ProcessingFeeAddBill : BillBaseController<ProcessingFeeAddBillPageParams>, IBillPages, IGridConfigColumns {
        /// <summary>
        /// The fixed bill type is what binds the bill service, seeds new headers in NewBill and
        /// scopes the previous/next bill lookup.
        /// </summary>
        public BillType BillTypes { get { return BillType.PROCESSINGFEE_ADD_VCHTYPE; } }
        public IProcessingFeeAddBillAppService ProcessingFeeAddBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        public ProcessingFeeAddBill() {
            // Only the exact string "1" turns on opening-balance mode. A missing parameter, "0" or
            // any other text leaves it false.
            string ini = base.Request.QueryString["ini"];
            bool IniVal = false;
            if (ini == "1") {
                IniVal = true;
            }
            ProcessingFeeAddBillAppService = this.Resolve<IProcessingFeeAddBillAppService>();
            // The bill service is bound to this page's bill type right after it is resolved,
            // before any page method can use it.
            ProcessingFeeAddBillAppService.Bind(BillTypes);

            PublicAppService = this.Resolve<IPublicAppService>();
            // _IsIni is shared state on the public service. Initialize overwrites it from a loaded
            // bill, and GetNewBillData overwrites it from the client's parameter, so the
            // query-string value only holds until one of those runs.
            PublicAppService._IsIni = IniVal;
            this.Configuration.IsUserDefine = false; //禁止表头表体自定义表头按钮
        }
        /// <summary>
        ///根据期初与否显示标题 
        /// </summary>
        /// <returns></returns>
        private string getTitle() {
            string ini = base.Request.QueryString["ini"];
            // A missing parameter is normalised to empty, so it behaves like any value other than
            // "1" and leaves the plain title.
            if (ini == null) {
                ini = "";
            }
            string Title = "应付加工费增加单";


            // With ini=1 the title gets the opening-balance prefix. All other values keep the
            // plain bill title.
            if (ini == "1") {
                Title = "期初" + Title;
            }
            return Title;
        }
        public override void Initialize() {
            base.Initialize();

            // A positive BillNumberId means an existing bill is being opened. Its stored IsIni
            // then replaces the query-string flag, so the mode follows the saved bill. Zero or a
            // negative id builds a fresh header under the current flag.
            if (pageParams.BillNumberId > 0) {
                var billNumberId = pageParams.BillNumberId;
                var bill = LoadBill(billNumberId);
                Context["Bill"] = bill;
                PublicAppService._IsIni = bill.IsIni;
            } else {
                Context["Bill"] = PublicAppService.NewBill(BillType.PROCESSINGFEE_ADD_VCHTYPE);
            }
            // Only IsShow equal to 1 picks the header-visible style. The default 0 and any other
            // value fall to the hidden branch. Note that the Context "isshow" value is the
            // opposite of IsShow in both branches.
            if (pageParams.IsShow == 1) { //显示表头
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            } else { //隐藏表头
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["title"] = getTitle();
            Context["GridReadOnly"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            // The employee field becomes changeable only when the configuration allows editing it
            // and the user is not an administrator.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["Currencies"] = PublicAppService.GetAccountCurrency();
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["configId"] = 170;
            Context["ntotalVisible"] = true;
            Context["ShowGridComment"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Import is offered only for opening-balance bills whose user also holds the import
            // limit. It reads _IsIni after the load branch above, so it must stay below that
            // branch.
            Context["Import"] = PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT;
        }
        /// <summary>
        ///获取期初继续结存信息 
        /// </summary>
        /// <param name="SID"></param>
        /// <returns></returns>
        public IHashObject GetIniSflag(int SID) {
            IHashObject SFlagOb = null;
            // The context is created per call and disposed by the using block before the row is
            // returned. SID goes in as a SQL parameter rather than being spliced into the text.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var pValue = new SqlDbParameters().Add("@SID", SID);
                SFlagOb = context.SelectFirstRow("SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID ", pValue);
            }
            return SFlagOb;
        }
        /// <summary>
        ///获取回显单据 
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public ProcessingFeeAddBillOutput LoadBill(long billnumberId) {
            // Initialize calls this same method to fill Context["Bill"], so the page's first
            // render and client reloads share one loading path.
            return ProcessingFeeAddBillAppService.LoadBill(billnumberId);
        }

        #region 单据公共方法
        /// <summary>
        /// 保存后操作
        /// 目前主要是加载新单据的初始值
        /// </summary>
        /// <param name="refreshparams">返回客户端js的新单据头属性</param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams) {
            // The client's current header is passed along, so the next new bill can carry over
            // values from the one just saved.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }
        /// <summary>
        /// OK
        /// 获取部门交期月份天数
        /// </summary>   
        /// <returns></returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }
        /// <summary>
        /// 获取存货类别，按类别区分是否允许保存存还以及入库科目/出库科目
        /// </summary>
        /// <param name="sid">存货id</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType) {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }
        /// <summary>
        /// 获取供应商相关  
        /// BMoneyLimit(往来单位-额度)    
        /// ntotal(期初应付账款)  
        /// </summary>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType) {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }
        /// <summary>
        /// 获取单据编码，根据系统设置按规则自动生成单据编码或用户自己输入生成单据编码
        /// tag:1 打印 2保存
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill) {
            return PublicAppService.GetBillCode(bill);
        }
        /// <summary>
        /// 获取经手人相关
        /// SID(供应商)                        
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        /// <summary>
        /// draft草稿参数
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft) {
            // The draft flag is inverted before forwarding. For example, draft=1 sends 0, while
            // draft=0 or any other value sends 1.
            int _draft = 0;
            if (draft == 1) {
                _draft = 0;
            } else {
                _draft = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, _draft);
        }
        /// <summary>
        /// OK
        /// 获取供应商详细信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid) {
            return PublicAppService.GetBtypeInfo(bid);
        }
        /// <summary>
        /// OK
        /// 获取部门经手人详细信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)        {
            return PublicAppService.GetEmployeeInfo(eid);
        }
        /// <summary>
        /// 表头自定义数据加载
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype) {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        /// <summary>
        /// 获取单位信息
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type) {
            return PublicAppService.GetBaseData(typeid, type);
        }
        [WebMethod]
        /// <summary>
        /// 获取单据辅助信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        public BillAssist GetBillAssist(BillAssist billAssist) {
            return PublicAppService.GetBillAssist(billAssist);
        }
        [WebMethod]
        public BillResultOutput Auditing(ProcessingFeeAddBillInput ProcessingFeeAddBill) {
            // Unlike Save and Pass, this forwards the input as is, and any ValidationException
            // propagates to the caller.
            return ProcessingFeeAddBillAppService.Auditing(ProcessingFeeAddBill);
        }
        [WebMethod]
        [MethodAuthority(ProcessingFeeAddBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(ProcessingFeeAddBillInput ProcessingFeeAddBill) {
            try {
                // A ValidationException is flattened: every failing object's Errors are
                // concatenated into one list and returned as a result. The client then receives
                // the messages instead of a failed call.
                return ProcessingFeeAddBillAppService.Save(ProcessingFeeAddBill);
            } catch (ValidationException ex) {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        [WebMethod]
        [MethodAuthority(ProcessingFeeAddBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(ProcessingFeeAddBillInput ProcessingFeeAddBill) {
            try {
                // Validation failures are flattened into a returned result list, the same way as
                // in Save.
                return ProcessingFeeAddBillAppService.Pass(ProcessingFeeAddBill);
            } catch (ValidationException ex) {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(ProcessingFeeAddBillInput ProcessingFeeAddBill) {
            var revokeauditparams = new RevokeAuditParams();
            revokeauditparams.BillnumberID = ProcessingFeeAddBill.BillNumberId;
            revokeauditparams.BillType = ProcessingFeeAddBill.BillType;
            // The revoking operator is taken from the session, not from the client input. The bill
            // id and type come from the submitted bill.
            revokeauditparams.EID = SessionManager.EID;
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeauditparams);
        }

        [WebMethod]
        public bool IsContainAudit(ProcessingFeeAddBillInput ProcessingFeeAddBill) {
            // This builds the same parameters as revocation but leaves out the operator id, and
            // only asks whether the bill has an audit.
            var revokeauditparams = new RevokeAuditParams();
            revokeauditparams.BillnumberID = ProcessingFeeAddBill.BillNumberId;
            revokeauditparams.BillType = ProcessingFeeAddBill.BillType;
            return this.Resolve<IBillAuditingProvider>().IsContainAudit(revokeauditparams);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param) {
            // The mode must be set before NewBill runs, so the new header is built for
            // opening-balance or normal use as the client requested. A missing key means normal.
            PublicAppService._IsIni = param.GetValue("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param) {
            // Missing keys default to id -1 and direction 1. The key is spelled "falg" and must
            // match what the client sends.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        #endregion
        #region 表格表列配置
        /// <summary>
        /// 动态配置表格表列属性
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams) {
            // Each row gives the data field in column 0 and a visibility code in column 1. Only
            // ntotal, total and remarks are considered. Code 1 adds the field as visible/visible,
            // and code 2 adds it as hidden/visible. Empty or other codes add nothing, so the
            // grid's default applies. For example, ("total","2") hides total, while ("qty","1") is
            // ignored. A non-numeric code makes Convert.ToInt32 throw. A null table yields an
            // empty collection.
            FxGridColumnsConfigCollection configs = new FxGridColumnsConfigCollection();
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var configlist = "ntotal,total,remarks".Split(',').ToList();
            if (dt != null) {
                for (int i = 0; i < dt.Rows.Count; i++) {
                    string dataField = dt.Rows[i][0].ToString();//数据库属性
                    string visible = dt.Rows[i][1].ToString();//是否可见
                    if (!string.IsNullOrEmpty(visible)) {
                        int vis = Convert.ToInt32(visible);
                        if (configlist.Contains(dataField)) {
                            if (vis == 1) {
                                configs.Add(dataField, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            } else if (vis == 2) {
                                configs.Add(dataField, DatafieldStatus.Hidden, DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }
            return configs;
        }

        #endregion
    }
    /// <summary>
    /// 应付加工费增加单
    /// </summary>
    public class ProcessingFeeAddBillLimitValidator : ValidatorIsVisit, ILimitValidator {
        public ProcessingFeeAddBillLimitValidator() : base() { }
        /// <summary>
        /// 设置权限项级选项
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public BinderLimitList DataBind(IPageController controller) {
            // Eight permission settings are exposed to the page under fixed keys, so client script
            // can enable or disable actions by name.
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PAY_ADD_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PAY_ADD_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PAY_ADD_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PAY_ADD_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PAY_ADD_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PAY_ADD_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PAY_ADD_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PAY_ADD_DELETE);
            return list;
        }
        public bool Invoke(ILimitData data) {
            // The cast assumes the page's parameters are this page's type, because the controller
            // is declared with ProcessingFeeAddBillPageParams.
            var pageParams = data.PageParams as ProcessingFeeAddBillPageParams;
            //期初引入
            if (pageParams.Ini == 1) {
                return (bool)LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            ProcessingFeeAddBillPagePowerItem power = (ProcessingFeeAddBillPagePowerItem)data.LimitEnum;
            if (power == ProcessingFeeAddBillPagePowerItem.SeePage) {
                // Viewing the page is checked against the add, load and view limits for this bill
                // type and bill id. How those limits combine is decided inside IsVisit.
                return base.IsVisit((int)BillType.PROCESSINGFEE_ADD_VCHTYPE, pageParams.BillNumberId, "Bill_ARAPIndex", LimitSetting.LIMIT_PAY_ADD_BILL, LimitSetting.LIMIT_PAY_ADD_LOAD, LimitSetting.LIMIT_PAY_ADD_VIEW);
            }
            if (power == ProcessingFeeAddBillPagePowerItem.SaveDraft) {
                // When getBillNumberID returns a positive value, the bill already exists and
                // saving counts as a modification. Otherwise it counts as adding a new bill.
                if (getBillNumberID(data) > 0) {
                    return LimitSetting.LIMIT_PAY_ADD_MODIFY;
                } else {
                    return LimitSetting.LIMIT_PAY_ADD_BILL;
                }
            }

            if (power == ProcessingFeeAddBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_PAY_ADD_MODIFY;
            if (power == ProcessingFeeAddBillPagePowerItem.Pass)
                return LimitSetting.LIMIT_PAY_ADD_PASS;
            if (power == ProcessingFeeAddBillPagePowerItem.Load)
                return LimitSetting.LIMIT_PAY_ADD_LOAD;
            if (power == ProcessingFeeAddBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_PAY_ADD_DELETE;
            if (power == ProcessingFeeAddBillPagePowerItem.Print)
                return LimitSetting.LIMIT_PAY_ADD_PRINT;
            if (power == ProcessingFeeAddBillPagePowerItem.Export)
                return LimitSetting.LIMIT_PAY_ADD_EXPORT;


            // Any power item not matched above is allowed.
            return true;
        }
    }

    /// <summary>
    /// This adds nothing to the base parameters. It serves as the controller's page-parameter type
    /// and as the type Invoke casts to.
    /// </summary>
    public class ProcessingFeeAddBillPageParams : BillPageBaseParams {
        public ProcessingFeeAddBillPageParams() { }
    }
}
