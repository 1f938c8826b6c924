/*
 * Serves a payable-increase bill page in ordinary or opening-balance mode, chosen by the "ini"
 * query value. The controller fills the page context with a loaded or new bill plus display flags.
 * Its web methods mostly forward to the bound bill service or the shared public service. Save and
 * Pass return validation errors as results instead of throwing. A limit validator maps each power
 * item to a limit setting. The public service's _IsIni flag is shared state: the constructor sets
 * it, and Initialize or GetNewBillData may overwrite it, so each NewBill call depends on which of
 * these ran last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;

using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core;
using JalviTec.ORM;

using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.UI.Arap.PayAddBill
{
    // 应付增加单
    [NeedLogin]
    [AuthorityProvider(typeof(PayAddBillLimitValidator), PayAddBillPagePowerItem.SeePage)]
    public class PayAddBill : BillBaseController<PayAddBillPageParams>, IBillPages, IGridConfigColumns
    {
        #region 构造方法和属性
        /// <summary>
        /// Fixed bill type used to bind the bill service, create new bills and look up previous or
        /// next bills; PUTMONEY_ADD_VCHTYPE is also written out directly in Initialize and in the
        /// validator, so a change here must be made there too.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.PUTMONEY_ADD_VCHTYPE; }
        }
        public IPayAddBillAppService PayAddBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Only the exact value "1" for ini turns on opening-balance mode; a missing or different
        /// value leaves it false. The bill service is bound to the bill type before any use, and
        /// the public service gets the mode flag before any NewBill call.
        /// </summary>
        public PayAddBill()
        {
            string ini = Request.QueryString["ini"];
            bool IsIni = false;
            if (ini == "1")
            {
                IsIni = true;
            }
            this.PayAddBillAppService = this.Resolve<IPayAddBillAppService>();
            this.PayAddBillAppService.Bind(BillTypes, null);
            this.PublicAppService = this.Resolve<IPublicAppService>();
            this.PublicAppService._IsIni = IsIni;
        }
        /// <summary>
        /// A null ini is treated as empty, so the prefix is added only for "1"; for example, ini=1
        /// yields "期初应付款增加单" and no ini yields "应付款增加单".
        /// </summary>
        private string getTitle()
        {
            string ini = Request.QueryString["ini"];
            if (ini == null)
            {
                ini = "";
            }
            string title = "应付款增加单";
            if (ini == "1")
            {
                title = "期初" + title;
            }
            return title;
        }
        #endregion 构造方法和属性

        /// <summary>
        /// Fills the context the view reads. A positive BillNumberId loads that bill and replaces
        /// the query-string mode with the bill's own IsIni, so an opened opening-balance bill stays
        /// in that mode. Zero or negative starts a new bill under the mode set in the constructor.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (this.pageParams.BillNumberId > 0)
            {
                //加载单据          
                long billNumberId = this.pageParams.BillNumberId;
                PayAddBillOutput newBill = this.LoadBill(billNumberId);
                this.Context["Bill"] = newBill;
                this.PublicAppService._IsIni = newBill.IsIni;//初始化
            }
            else
            {
                this.Context["Bill"] = this.PublicAppService.NewBill(BillType.PUTMONEY_ADD_VCHTYPE);
            }
            // IsShow equal to 1 gives the "MyFlexBlock" style with isshow false; any other value,
            // including 0, gives "MyFlexBlock2" with isshow true.
            if(this.pageParams.IsShow==1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
            this.Context["title"] = getTitle(); //标题
            this.Context["GridReadOnly"] = false;//是否只读
            this.Context["RedWordColor"] = string.Empty; //红字字体颜色
            this.Context["RedWord"] = string.Empty;  //红字
            this.Context["IsPass"] = false;  //是否已审核
            // The employee field is editable only when the config allows editing the bill's
            // employee and the user is not an admin.
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            // Same list the client can fetch later through the GetAccountCurrency web method.
            this.Context["Currencies"] = GetAccountCurrency();

            this.Context["IsT9Version"] = VersionInfo.IsS9Version();
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["IsFinance"] = UserConfigSetting.Finance;
            this.Context["configId"] = 170; //单据设置编号
            this.Context["ntotalVisible"] = true;//表格是否显示合计字段
            this.Context["ShowGridComment"] = true; //表格是否显示备注字段

            this.Context["ShowAuditBillProcess"] = false;

            this.Context["ShowPrintOrder"] = true;

            this.Context["QueryAtypeVisible"] = true;

            this.Context["CloseVisible"] = false;

            // 添加附件
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // 期初是否显示导入、在编辑状态期初时不显示
            this.Context["Import"] = this.PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT;
        }
        /// <summary>
        /// 获取期初往来数据
        /// </summary>
        /// <returns></returns>
        public IHashObject GetIniSflag(int SID)
        {
            // Opens a context from the resolved factory and disposes it when the using block ends;
            // the SID goes in as a parameter, and the method returns whatever SelectFirstRow
            // yields for that SID.
            IHashObject ihs = null;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SID", SID);
                ihs = dbContext.SelectFirstRow(@"SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID ", parameters);
            }
            return ihs;
        }
        [WebMethod]
        public PayAddBillOutput LoadBill(long billnumberId)
        {
            // Also called by Initialize when a bill number is given, so both paths return the same
            // output shape.
            return PayAddBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        /// 保存单据后，刷新单据数据
        /// </summary>
        /// <param name="refreshparams">刷单参数</param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh header for this bill type from the values the client sends back after
            // a save, using the same NewBill path as a new bill.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return this.PublicAppService.GetAccountCurrency();
        }

        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return this.PublicAppService.GetBtypeMonthDay(bid);
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            var result = this.PublicAppService.GetAtypeInfo(sid, billType);
            return result;
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return this.PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Only draft == 1 maps to stage 0 (draft); every other value, such as 0 or 2, maps to
            // stage 1 (saved).
            int billStall = 0;
            if (draft == 1)
            {
                billStall = 0;   //草稿
            }
            else
            {
                billStall = 1;   //保存
            }
            return this.PublicAppService.IsPrintTipRequired(billtype, billStall);
        }

        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return this.PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return this.PublicAppService.GetEmployeeInfo(eid);
        }
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return this.PublicAppService.GetBillAssist(billAssist);
        }

        [WebMethod]
        public BillResultOutput Auditing(PayAddBillInput payAddBill)
        {
            // The bound bill service is cast to the auditing interface; if it does not implement
            // it, the cast throws InvalidCastException.
            return ((IBillAuditingAppService<PayAddBillInput>)this.PayAddBillAppService).Auditing(payAddBill);
        }
        // 保存
        [WebMethod]
        [MethodAuthority(PayAddBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(PayAddBillInput PayAddBill)
        {
            try
            {
                // Authority is SaveDraft, which the validator resolves to the modify right for an
                // existing bill and the add right for a new one. Errors from all validated objects
                // are flattened into one list and returned as a result, so the client gets
                // messages; other exceptions still propagate.
                return ((ISaveBillCoreAppProvider<PayAddBillInput>)this.PayAddBillAppService).Save(PayAddBill);
            }
            catch (ValidationException ve)
            {
                return ve.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        // 审核
        [WebMethod]
        [MethodAuthority(PayAddBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(PayAddBillInput PayAddBill)
        {
            try
            {
                // Needs the Pass right. Validation failures are flattened into a result the same
                // way as in Save, while other exceptions propagate.
                return ((IPassBillCoreAppProvider<PayAddBillInput>)this.PayAddBillAppService).Pass(PayAddBill);
            }
            catch (ValidationException ve)
            {
                return ve.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        // 反审核
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(PayAddBillInput PayAddBill)
        {
            // Only the bill number and bill type are taken from the input, with the employee id
            // taken from the session; the rest of the input is ignored.
            var iParams = new RevokeAuditParams();
            iParams.BillnumberID = PayAddBill.BillNumberId;
            iParams.BillType = PayAddBill.BillType;
            iParams.EID = SessionManager.EID;
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(iParams);
        }

        // 是否合并审核
        [WebMethod]
        public bool IsContainAudit(PayAddBillInput PayAddBill)
        {
            // Builds the same parameters as RevokeAuditBill but without the employee id, and only
            // asks whether the bill takes part in a combined audit.
            var iParams = new RevokeAuditParams();
            iParams.BillnumberID = PayAddBill.BillNumberId;
            iParams.BillType = PayAddBill.BillType;
            return this.Resolve<IBillAuditingProvider>().IsContainAudit(iParams);
        }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var configCollection = new FxGridColumnsConfigCollection();
            // Each row is read as (column name, status) for the given config id and current
            // employee.
            var data = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Only these three columns are ever restricted; rows for any other column are skipped.
            var LockedColumns = "ntotal,total,remarks".Split(',').ToList();
            if (data != null)
            {
                for (var i = 0; i < data.Rows.Count; i++)
                {
                    var column = data.Rows[i][0].ToString();
                    var status = data.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(status))
                    {
                        // Convert.ToInt32 throws on a non-numeric status; an empty status was
                        // skipped above. Status 1 makes a column read-only, status 2 hides it, and
                        // any other number leaves it out. For example, ("total", "2") adds total
                        // as Hidden with ReadOnly as its second state, while ("price", "1") adds
                        // nothing. Null data returns an empty collection.
                        var _status = Convert.ToInt32(status);
                        if (LockedColumns.Contains(column))
                        {
                            if (_status == 1)
                            {
                                configCollection.Add(column, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (_status == 2)
                            {
                                configCollection.Add(column, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }
            return configCollection;
        }

        /// <summary>
        /// 新增单据数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni key defaults to false, so a request without it switches the shared service
            // back to ordinary mode before the new bill is built.
            this.PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.NewBill(BillTypes);
        }

        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Keys are read exactly as spelled, including "falg". Defaults are -1 for the bill
            // number, 1 for the direction flag and false for opening-balance mode.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }
    }
    /// <summary>
    /// Named in the page's AuthorityProvider attribute. DataBind publishes eight limit flags under
    /// fixed keys for the client, and Invoke answers one power check at a time.
    /// </summary>
    public class PayAddBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public PayAddBillLimitValidator()
        {

        }
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PAY_ADD_BILL);
            result.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PAY_ADD_PASS);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PAY_ADD_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PAY_ADD_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PAY_ADD_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PAY_ADD_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PAY_ADD_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PAY_ADD_DELETE);
            return result;
        }
        /// <summary>
        /// 是否能通过
        /// </summary>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
        {
            // On an opening-balance page (Ini == 1), every power item is decided only by the
            // opening-balance search limit, before the item is even examined.
            var pages = data.PageParams as PayAddBillPageParams;
            if (pages.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            PayAddBillPagePowerItem factter = (PayAddBillPagePowerItem)data.LimitEnum;
            if (factter == PayAddBillPagePowerItem.SeePage)
            {
                // 查看权限：增加、加载、查看 如果BillNumberId大于0 浏览权限
                return IsVisit((int)BillType.PUTMONEY_ADD_VCHTYPE, pages.BillNumberId
                    , "Bill_ARAPIndex"
                    , LimitSetting.LIMIT_PAY_ADD_BILL
                    , LimitSetting.LIMIT_PAY_ADD_LOAD
                    , LimitSetting.LIMIT_PAY_ADD_VIEW
                    , true);
            }
            //草稿权限： 草稿单:如果BillNumberId大于0:修改权限/增加权限
            if (factter == PayAddBillPagePowerItem.SaveDraft)
            {
                // A bill number greater than zero means an existing bill and needs the modify
                // right; otherwise the add right is checked.
                return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_PAY_ADD_MODIFY : LimitSetting.LIMIT_PAY_ADD_BILL;
            }
            //修改权限
            if (factter == PayAddBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_PAY_ADD_MODIFY;
            }
            //审核权限
            if (factter == PayAddBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_PAY_ADD_PASS;
            }
            //加载权限
            if (factter == PayAddBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_PAY_ADD_LOAD;
            }
            //删除权限
            if (factter == PayAddBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_PAY_ADD_DELETE;
            }
            //打印权限
            if (factter == PayAddBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_PAY_ADD_PRINT;
            }
            //导出权限
            if (factter == PayAddBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_PAY_ADD_EXPORT;
            }

            // Power items not listed above are allowed.
            return true;
        }

    }
    /// <summary>
    /// 应付增加单 页面参数
    /// </summary>
    public class PayAddBillPageParams : BillPageBaseParams { }
}
